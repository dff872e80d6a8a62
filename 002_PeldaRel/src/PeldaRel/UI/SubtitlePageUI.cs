/*
 * Runs the draggable subtitle window: it keeps the window on the canvas while it is dragged, and
 * it slides the content panel and the dubbing panel over each other. Initialize must supply the
 * owning SubtitlesPage before the window is disabled or a slide finishes, since both read its
 * panels. Each frame Update recomputes the drag bounds from the current sizes, then advances any
 * running slide. When a slide ends, the panel underneath is hidden.
 */
using PeldaRel.UI;
using Screen = UnityEngine.Screen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGUIFramework.Essential;
using PeldaRel.Module;
using UnityGUIFramework.Core;
using PeldaRel.Common;
using UnityEngine.UI;
using PeldaRel.UI.Subtitles;
using PeldaRel.UI.TTS;

namespace PeldaRel.UI
{
    /// <summary>
    /// 字幕面板UI（根对象脚本）
    /// </summary>
    public class SubtitlePageUI : Interactable
    {
        /// <summary>
        /// 切换面板动画播放速度
        /// </summary>
        [SerializeField, Tooltip("切换面板动画播放速度")]
        private float playSpeed = 1;

        /// <summary>
        /// 根据字幕窗口边框不能小于最小x值
        /// </summary>
        private RectTransform canvasRT;
        /// <summary>
        /// Limits for anchoredPosition with top-left anchors as SubtitlesPage sets them: x runs
        /// from 0 to canvas width minus window width, and y from minus (canvas height minus window
        /// height) up to 0.
        /// </summary>
        private float minX;
        private float minY;
        private float maxX;
        private float maxY;

        /// <summary>
        /// 播放切换面板动画
        /// </summary>
        private float animationStartPos;
        private float animationEndPos;
        private RectTransform animationTarget;
        private bool isPlayAnimation = false;
        private float increaseSpeed;


        public SubtitlesPage SubtitlesPage { get; private set; }

        protected override void OnEnable()
        {
            // Being the last sibling draws the window in front of its siblings whenever it is
            // enabled.
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="subtitlesPage"></param>
        public void Initialize(SubtitlesPage subtitlesPage)
        {
            SubtitlesPage = subtitlesPage;
        }


        protected override void Start()
        {
            canvasRT = (GlobalCanvas.Singleton.uiCanvas).Rect;
        }
        private void Update()
        {
            UpdateDragBorder();
            UpdateAnimation();
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        protected override void OnDisable()
        {
            // When disabled, the window drops back to sibling index 1, the content panel is
            // brought to front and shown, and the dubbing panel's object is deactivated.
            transform.SetSiblingIndex(1);
            SubtitlesPage.SubtitlePanel.Rect.SetAsLastSibling();
            SubtitlesPage.SubtitlePanel.SetVisible(true);
            SubtitlesPage.SubtitleDubbingPanel.Rect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Applies the pointer delta, then clamps each axis so the window stays on the canvas.
        /// </summary>
        public override void OnDrag(PointerEventData eventData)
        {
            //平稳拖动
            Vector2 draggingPos = new Vector2(eventData.delta.x, eventData.delta.y);
            // The pointer delta is added before the clamp, so the window never exceeds the bounds.
            Rect.anchoredPosition += draggingPos;

            //在边界不能小于0
            if (Rect.anchoredPosition.x < minX)
            {
                Rect.anchoredPosition = new Vector2(minX, Rect.anchoredPosition.y);
            }
            else if (Rect.anchoredPosition.x > maxX)
            {
                Rect.anchoredPosition = new Vector2(maxX, Rect.anchoredPosition.y);
            }
            if (Rect.anchoredPosition.y < minY)
            {
                Rect.anchoredPosition = new Vector2(Rect.anchoredPosition.x, minY);
            }
            else if (Rect.anchoredPosition.y > maxY)
            {
                Rect.anchoredPosition = new Vector2(Rect.anchoredPosition.x, maxY);
            }
        }

        /// <summary>
        /// 更新拖动边界
        /// </summary>
        private void UpdateDragBorder()
        {
            minX = 0;
            // A 1920x1080 canvas with a 380x684 window gives x in 0..1540 and y in -396..0.
            minY = -(canvasRT.rect.height - Rect.rect.height);

            maxX = canvasRT.rect.width - Rect.rect.width;
            maxY = 0;
        }

        /// <summary>
        /// 设置动画
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private void UpdateAnimationData(float start, float end, RectTransform target)
        {
            animationStartPos = start;
            animationEndPos = end;
            animationTarget = target;
        }

        private void UpdateAnimation()
        {
            if (isPlayAnimation)
            {
                // The lerp factor grows by playSpeed per second, so the slide starts slowly and
                // speeds up; once the factor reaches 1 the position lands on the end.
                animationStartPos = Mathf.Lerp(animationStartPos, animationEndPos, increaseSpeed);
                increaseSpeed += playSpeed * Time.deltaTime;
                animationTarget.anchoredPosition = new Vector2(animationStartPos, 0);
                // Within 1 unit the slide stops and the factor resets, and the panel now
                // underneath the target is hidden.
                if (Mathf.Abs(animationEndPos - animationStartPos) < 1)
                {
                    animationTarget.anchoredPosition = new Vector2(animationStartPos, 0);
                    isPlayAnimation = false;
                    increaseSpeed = 0;
                    if (animationTarget == SubtitlesPage.SubtitleDubbingPanel.Rect)
                    {
                        SubtitlesPage.SubtitlePanel.SetVisible(false);
                    }
                    else
                    {
                        SubtitlesPage.SubtitleDubbingPanel.SetVisible(false);
                    }
                }
            }
        }

        /// <summary>
        /// 打开字幕配音面板
        /// </summary>
        internal void OpenSubtitleDubbingPanel()
        {
            // Without a login the dubbing panel is not opened, and the login flow is shown
            // instead.
            if (!AccountCenter.IsLogin)
            {
                GlobalCanvas.Singleton.Login();
                return;
            }

            // The dubbing panel slides in from the right, starting 20 units short of the full
            // width; a 380-wide window starts it at x 360 and ends at 0.
            UpdateAnimationData(Rect.rect.width - 20f, 0, SubtitlesPage.SubtitleDubbingPanel.Rect);
            SubtitlesPage.SubtitleDubbingPanel.Rect.SetAsLastSibling();
            SubtitlesPage.SubtitleDubbingPanel.SetVisible(true);
            isPlayAnimation = true;
        }

        /// <summary>
        /// 打开字幕内容面板
        /// </summary>
        internal void OpenSubtitleContentPanel()
        {
            // Mirror of the dubbing slide: the content panel comes from the left, starting at -360
            // for a 380-wide window.
            UpdateAnimationData(-(Rect.rect.width - 20f), 0, SubtitlesPage.SubtitlePanel.Rect);
            SubtitlesPage.SubtitlePanel.Rect.SetAsLastSibling();
            SubtitlesPage.SubtitlePanel.SetVisible(true);
            isPlayAnimation = true;
        }
    }
}
