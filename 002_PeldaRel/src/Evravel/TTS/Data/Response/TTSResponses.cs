using System.Collections.Generic;
using Evravel.TTS.Data.Role;

namespace Evravel.TTS.Data.Response
{
    public class TokenData
    {
        public string token;
    }

    /// <summary>
    /// The user's token for the speech service.
    /// </summary>
    public class ResponseToken : EvravelResponse<TokenData> { }

    /// <summary>
    /// The voice sources (suppliers) of the speech service.
    /// </summary>
    public class ResponseTTSServices : EvravelResponse<TTSService[]> { }

    /// <summary>
    /// The voices of one source, in named groups.
    /// </summary>
    public class TTSSpeckerGroup
    {
        public string name;
        public List<TTSSpecker> list;
    }

    public class ResponseTTSSpeckerList : EvravelResponse<TTSSpeckerGroup[]> { }

    public class TTSTaskResultData
    {
        public string taskId;
    }

    /// <summary>
    /// Answer to a new speech task: the task's id.
    /// </summary>
    public class ResponseTTSTaskResult : EvravelResponse<TTSTaskResultData> { }

    public class TTSTaskStateData
    {
        public string taskId;
        /// <summary>
        /// Set once the audio is ready.
        /// </summary>
        public string audioUrl;
    }

    /// <summary>
    /// State of a speech task.
    /// </summary>
    public class ResponseTTSTask : EvravelResponse<TTSTaskStateData> { }

    public class TTSUsageData
    {
        public int totalWord;
        public int usesWord;
    }

    /// <summary>
    /// The user's speech credits: words bought and words used.
    /// </summary>
    public class ResponseTTSUsage : EvravelResponse<TTSUsageData> { }
}
