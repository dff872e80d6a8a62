/*
 * Extends the asset card for effects with a video preview. When data is set and the asset profile
 * has a preview URL, the video is fetched through Storage's cache. It then plays looping and muted
 * into a RenderTexture that the thumbnail RawImage shows. Without a URL the card falls back to the
 * base thumbnail download.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

using Evravel.AnimizRest;

using PeldaRel.Common;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceFxBehaviour : ResourceContentBehaviour
    {
        RenderTexture mRT;
        VideoPlayer player;
        /// <summary>
        /// Incremented for each video request, so a callback can tell whether the card has since
        /// been given other data.
        /// </summary>
        int stateid;

        protected override void OnItemWasSet()
        {
            /* 确认预览方式:
             * 如果有视频则: 下载或使用离线视频预览
             * 没有则使用缩略图
             */
            var videoPreview = Data.Asset.profile?.preview;

            if (!string.IsNullOrEmpty(videoPreview))
            {
                // The thumbnail stays hidden behind the loading icon until the video is ready.
                thumbnail.gameObject.SetActive(false);
                tracker.SetLoadingIcon(true);
                tracker.SetNetworkErrorIconActive(false);
                GetVideoCacheReadyAndPlay(videoPreview);
                return;
            }

            EvravelDebug.TipsWarning("视频预览为空, 这是不正确的.");
            base.OnItemWasSet();
        }

        /// <summary>
        /// 从云下载视频保存到本地后播放
        /// </summary>
        private void GetVideoCacheReadyAndPlay(string url)
        {
            stateid++;
            // For example, asset A takes state 1 and the card is then reused for B with state 2,
            // so A's callback carrying 1 is ignored.
            var position = stateid;

            Storage.UsingVideoCache(url,
                (isSuccess, target) =>
                {
                    // On failure the error icon is shown in place of the loading icon.
                    if (!isSuccess)
                    {
                        tracker.SetLoadingIcon(false);
                        tracker.SetNetworkErrorIconActive(true);
                    }
                    else if (position == stateid)
                    {
                        /* 渲染视频预览到目标面板 */
                        play(target);
                    }
                });
        }

        private void play(string preserved_file)
        {
            tracker.SetLoadingIcon(false);
            thumbnail.gameObject.SetActive(true);

            player = EvravelHelper.RawComponent<VideoPlayer>(this.gameObject);
            player.playOnAwake = true;
            player.isLooping = true;
            player.source = VideoSource.Url;
            player.audioOutputMode = VideoAudioOutputMode.None;
            player.renderMode = VideoRenderMode.RenderTexture;
            // The RenderTexture is made once and reused for every later video on this card.
            player.targetTexture = GenNewTexIfNeed();
            thumbnail.texture = player.targetTexture;
            player.url = preserved_file;

            if (player.enabled)
            {
                player.Play();
            }
        }

        /// <summary>
        /// 生成渲染需要的资产
        /// </summary>
        /// <returns></returns>
        private RenderTexture GenNewTexIfNeed()
        {
            if (mRT == default)
            {
                var t = thumbnail.rectTransform;
                var r = t.rect;

                // The size is truncated from the thumbnail rect with a minimum of 10. For example,
                // a rect of 8.7 by 120 gives a 10 by 120 texture.
                var x = (int)r.width;
                var y = (int)r.height;

                // 宽度和高度过小时使用最小值
                if (x < 10) x = 10;
                if (y < 10) y = 10;

                mRT = RenderTexture.GetTemporary(x, y);
                mRT.filterMode = FilterMode.Bilinear;
                mRT.wrapMode = TextureWrapMode.Clamp;
            }

            return mRT;
        }

        /// <summary>
        /// 回收组件: 将目标渲染重设状态
        /// </summary>
        public override void Recycle()
        {
            base.Recycle();
            player?.Stop();

            // Fills the texture with dark grey so a reused card does not show the last video
            // frame.
            if (mRT != default) mRT.Clear(new Color(0.21f, 0.21f, 0.21f, 1f));
        }
    }
}
