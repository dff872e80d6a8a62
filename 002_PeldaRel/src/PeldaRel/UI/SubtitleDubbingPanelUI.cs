/*
 * Every frame, while its panel is instantiated and the user is logged in, starts the TTS
 * controller's online-tips coroutine whenever the controller's IsUpdateCorlorfulDots flag reads
 * false.
 */
using UnityGUIFramework.Core;
using UnityEngine;
using static PeldaRelEditor;
using PeldaRel.Common;

namespace PeldaRel.UI
{
    internal class SubtitleDubbingPanelUI : UIElement
    {
        SubtitleDubbingPanel subtitleDubbingPanel;
        TTSPage ttsPage;
        /// <summary>
        /// Must run before the first Update; otherwise the null panel reference throws inside
        /// UpdateColorfulDotsBalance.
        /// </summary>
        internal void Initialize(SubtitleDubbingPanel subtitleDubbingPanel)
        {
            this.subtitleDubbingPanel = subtitleDubbingPanel;
            this.ttsPage = GlobalCanvas.Singleton.TTSPanel;
        }

        private void Update()
        {
            UpdateColorfulDotsBalance();
        }

        private void UpdateColorfulDotsBalance()
        {
            if (subtitleDubbingPanel.IsInstantiated == false || AccountCenter.IsLogin == false) return;
            if (ttsPage.TTSController.IsUpdateCorlorfulDots == false)
            {
                CoroutineProcessor.Begin(ttsPage.TTSController.OnDrawOnlineTips(5), "刷新彩点信息");
            }
        }
    }
}
