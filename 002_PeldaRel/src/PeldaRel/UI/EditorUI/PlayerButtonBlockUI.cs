/*
 * Player control strip. Replay, play and pause buttons call straight into Player. Each frame,
 * Update shows only one of play or pause to match Player.isPlaying. The mode and speed dropdowns
 * only log when they change. The PlayerButtonBlock layout entry loads this strip into its parent
 * at a fixed width of 148.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/PlayerButtonBlock")]
    internal class PlayerButtonBlockUI : UIElement
    {
        [SerializeField]
        private Button replayBtn;
        [SerializeField] 
        private Button playBtn;
        [SerializeField]
        private Button pauseBtn;

        [SerializeField] 
        private Dropdown playDropdown;

        [SerializeField] 
        private Dropdown playSpeedDropdown;
        
        protected override void Start()
        {
            replayBtn.onClick.AddListener(ReplayScene);
            playBtn.onClick.AddListener(ResumePlayer);
            pauseBtn.onClick.AddListener(PausePlayer);
            playDropdown.onValueChanged.AddListener(OnChangePlayDropdown);
            playSpeedDropdown.onValueChanged.AddListener(AdjustPlaybackSpeed);
        }

        private void Update()
        {
            // Nothing is toggled until Player.Time exists, so the buttons keep their prefab state
            // until then.
            if (Player.Time == null)
            {
                return;
            }
            
            // While playing, only pause is shown. Otherwise only play is shown, so the visible
            // button is always the action that is available.
            if (Player.isPlaying)
            {
                // Each SetActive call is made only when the current state differs, so a steady
                // state causes no change per frame.
                if (playBtn.gameObject.activeInHierarchy)
                {
                    playBtn.gameObject.SetActive(false);
                }
                if (!pauseBtn.gameObject.activeInHierarchy)
                {
                    pauseBtn.gameObject.SetActive(true);
                }
            }
            else
            {
                if (!playBtn.gameObject.activeInHierarchy)
                {
                    playBtn.gameObject.SetActive(true);
                }
                if (pauseBtn.gameObject.activeInHierarchy)
                {
                    pauseBtn.gameObject.SetActive(false);
                }
            }
        }

        #region 按钮和类似的UI组件触发的回调函数，

        /// <summary>
        /// 重置场景
        /// </summary>
        private void ReplayScene()
        {    
            Player.Replay();
        }

        /// <summary>
        /// 恢复播放
        /// </summary>
        private void ResumePlayer()
        {
            Player.Resume();
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        private void PausePlayer()
        {
            Player.Pause();
        }

        /// <summary>
        /// 更换播放选项
        /// </summary>
        /// <param name="call"></param>
        private void OnChangePlayDropdown(int call)
        {
            // The dropdown handlers only write a log entry; the selected index is not applied to
            // the player.
            EvravelDebug.Log("OnChangePlayDropdown");
        }

        /// <summary>
        /// 调整播放速度
        /// </summary>
        /// <param name="call"></param>
        private void AdjustPlaybackSpeed(int call)
        {
            EvravelDebug.LogError("AdjustPlaybackSpeed");
        }

        #endregion
    }

    /// <summary>
    /// Fixed-width layout wrapper. Its element is the PlayerButtonBlockUI prefab, created under the
    /// parent once NOD() has been yielded.
    /// </summary>
    public class PlayerButtonBlock : UGUILayout
    {
        public PlayerButtonBlock() : base("播放器按钮", 
            UGUILayoutOptions.Width(148))
        {
        }

        protected override IEnumerator CreateElements()
        {
            yield return NOD();
        
            Element = UIMgr.Load<PlayerButtonBlockUI>(Parent.Rect);
            //通过Element进行自定义的处理部分
            UpdateGUIOptions();
        }
    }
}
