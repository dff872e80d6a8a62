/*
 * A board graphic for a video: its displayed texture and thumbnail come from runtime fields that
 * are not saved, while its duration is read from stored metadata. The file constructor first runs
 * the default constructor to set the type to Video, then looks the file up among the current
 * scene's resources to fill md5. If the metadata has no duration, the duration lookups fall back
 * to 5 seconds.
 */
using UnityEngine;
using LitJson;
using PeldaRel.Datas;
using System;
using PeldaRel.Common;
using PeldaRel.UI;
using FFmpegWrapper;
namespace PeldaRel.Datas
{
    /// <summary>
    /// 板书视频
    /// </summary>
    class BoardVideo : BoardGraphic
    {
        /// <summary>
        /// Both textures are marked NonSerialized and Ignore, so they are not saved with the
        /// graphic and stay unset after loading until assigned.
        /// </summary>
        [NonSerialized, Ignore]
        public Texture currentTexture;
        [NonSerialized, Ignore]
        public Texture2D VideoThumbnail;
        [Ignore]
        public override Texture texture
        {
            get
            {
                return currentTexture;
            }
        }
        [Ignore]
        public override Texture thumbnail
        {
            get
            {
                return VideoThumbnail;
            }
        }
        public VideoMetadata meta;
        public BoardVideo()
        {
            Type = BoardGraphicType.Video;
        }
        public BoardVideo(string videofile) : this()
        {
            string file;
            // Only md5 is kept; the resolved path in file is discarded.
            AssetDatabase.CurrentScene.tryGetResource(videofile, out md5, out file);
        }
        /// <summary>
        /// 获取视频长度（从meta属性中尝试获取，如果无法获取，则返回5秒）
        /// </summary>
        /// <returns></returns>
        public float GetVideoDurationFromMeta()
        {
            if (TryGetVideoDurationFromMeta(out float time))
            {
                return time;
            }
            else
            {
                GlobalCanvas.Message("视频没有正确的Meta信息，请检查！", UI.MessageType.Error);
                return 5;
            }
        }
        public bool TryGetVideoDurationFromMeta(out float duration)
        {
            // Preset to 5 so a false result still leaves the same fallback that
            // GetVideoDurationFromMeta returns; a Duration of 1:30 yields 90.
            duration = 5;
            try
            {
                if (meta.Duration != null)
                {
                    duration = (float)meta.Duration.Value.TotalSeconds;
                    return true;
                }
            }
            catch (Exception e)
            {
                // A null meta also throws on the line above and ends up here, returning false.
                Program.HandleException(e);
            }
            return false;
        }
    }
}
