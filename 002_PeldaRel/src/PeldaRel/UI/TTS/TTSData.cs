/*
 * Plain data holders for a text-to-speech request, grouped under TTSData: the chosen role, the
 * synthesis settings, the task with its online and local audio URLs, and a history URL.
 */
using Evravel.TTS.Data;
using Random = UnityEngine.Random;

namespace PeldaRel.UI.TTS
{
    public class TTSData
    {
        public TTSRole role;
        public TTSSetting setting;
        public TTSTask task;
        public string historyUrl;
    }

    public class TTSTask
    {
        public string TaskID;
        public string OnlineUrl;
        public string LocalUrl;
    }

    public class TTSRole
    {
        public string RoleName;
        public string RoleId;
        public string RoleSupplier; // 供应者
        public string RoleIconUrl;
        public string RoleType;
    }

    public class TTSSetting
    {
        /// <summary>
        /// Output defaults to mp3 at volume 100, while speed and intonation start at 0.
        /// </summary>
        public AudioFormat format = AudioFormat.mp3;
        public int speed;
        public int intonation;
        public string text;
        public int volume = 100;
    }
}
