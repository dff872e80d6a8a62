namespace Evravel.TTS.Data
{
    /// <summary>
    /// The audio format a speech task asks for; its name is sent as the task's "format".
    /// </summary>
    public enum AudioFormat
    {
        mp3,
    }
}
