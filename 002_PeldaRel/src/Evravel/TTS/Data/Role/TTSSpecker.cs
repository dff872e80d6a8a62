namespace Evravel.TTS.Data.Role
{
    /// <summary>
    /// A voice of the speech service: its id, display name and portrait url.
    /// </summary>
    public class TTSSpecker
    {
        public string id;
        public string name;
        public string portrait;
    }
}
