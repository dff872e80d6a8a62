namespace Evravel.TTS.Data.Task
{
    /// <summary>
    /// One request to the speech service: which voice of which source says what, how loud, how
    /// fast and in which audio format, with or without subtitles ("Y"/"N").
    /// </summary>
    public class TTSTaskConfiguration
    {
        public string roleId;
        public string text;
        public string source;
        public int volume;
        public string format;
        public int speechRate;
        public string enableSubtitle;

        public TTSTaskConfiguration() { }

        public TTSTaskConfiguration(string roleId, string text, TTSService service, int volume, AudioFormat format, int speechRate, bool enableSubtitle)
        {
            this.roleId = roleId;
            this.text = text;
            source = service.code;
            this.volume = volume;
            this.format = format.ToString();
            this.speechRate = speechRate;
            this.enableSubtitle = enableSubtitle ? "Y" : "N";
        }
    }
}
