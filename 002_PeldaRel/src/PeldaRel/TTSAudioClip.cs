using System;

using Evravel.TTS.Data.Task;

using PeldaRel.Module;
using PeldaRel.UI.TTS;

namespace PeldaRel
{
    /// <summary>
    /// 用来描述加载到TTSAudios里面的配音资源
    /// </summary>
    [Serializable]
    public class TTSAudioClip : SoundClip
    {
        /// <summary>
        /// 配音内容
        /// </summary>
        public string content;

        /// <summary>
        /// 配音参数常规配置
        /// </summary>
        public TTSTaskConfiguration config;

        /// <summary>
        /// 生成的文件的路径
        /// </summary>
        public TTSData data;

    }

}
