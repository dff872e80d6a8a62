/*
 * Lays out one toggle block per main editor in a row, with a background line and a small coloured
 * indicator that slides to the active block. UpdateOptions must run first: it builds the blocks,
 * joins them into a toggle group and clicks the first one. A block turning on raises
 * onActiveEditor with its editor. The group's change event restarts the indicator animation.
 */
using System.Collections;
using System.Collections.Generic;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Strong = H5.Strong;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{

    /// <summary>
    /// Concrete event type used to create onActiveEditor.
    /// </summary>
    internal class editorBlockSelectEvent : UnityEvent<MovieDirectorEditorBase> { }

    [Alias(prefabName = "EditorUI/TitleBar/EditorSlide")]
    internal class EditorNavigatorSlideUI : UIElement
    {

        ToggleGroupUI Group;

        [SerializeField]
        private EditorNavigatorSlideUIBlock prefab;

        /// <summary>
        /// Blocks in editor order; SwitchEditor and the first click in UpdateOptions index into
        /// this list.
        /// </summary>
        private List<EditorNavigatorSlideUIBlock> toggles = new List<EditorNavigatorSlideUIBlock>();

        public UnityEvent<MovieDirectorEditorBase> onActiveEditor = new editorBlockSelectEvent();

        private Image activeSlide;

        [SerializeField] private int spacing = 15; //编辑器块间的间距

        [SerializeField]
        private RectTransform backGroundLine;

        /// <summary>
        /// The running indicator sequence; it is killed before the next one starts.
        /// </summary>
        private CoroutineProcessor animCoroutine;
        internal void UpdateOptions(MovieDirectorEditorBase[] m_Editors)
        {
            Group = EvravelHelper.RawComponent<ToggleGroupUI>(this);
            Group.onActiveToggleChanged.AddListener(onSetActivedToggle);
            // Expects at least one editor, since toggles[0] is read below.
            var count = m_Editors.Length;
            Vector2 caret = Vector2.zero;
            for (int i = 0; i < count; i++)
            {
                var editor = m_Editors[i];

                AppendEditorBlock(editor, i, ref caret, i == (count - 1));
            }
            // Each block adds its width plus spacing, so the trailing spacing is removed. E.g.
            // three blocks 100 wide with spacing 15 sit at x 0, 115 and 230; the caret ends at 345
            // and the width becomes 330.
            caret.x -= spacing;
            Rect.anchorMin = Rect.anchorMax = Rect.pivot = new Vector2(0.5f, 0.5f);
            var t = Rect.sizeDelta;
            t.x = caret.x;
            Rect.sizeDelta = t;
            Rect.anchoredPosition = Vector2.zero;
            var size = toggles[0].Rect.rect.size;
            var minv = backGroundLine.offsetMin;
            var maxv = backGroundLine.offsetMax;

            // Insets the background line by half the first block's width and gives it height 4 at
            // y 9.
            minv.x = size.x * 0.5f;
            maxv.y = -size.x * 0.5f;
            backGroundLine.offsetMin = minv;
            backGroundLine.offsetMax = maxv;
            t = backGroundLine.sizeDelta;
            t.y = 4;
            backGroundLine.sizeDelta = t;
            var v = backGroundLine.anchoredPosition;
            v.y = 9;
            backGroundLine.anchoredPosition = v;

            // The indicator image is made at runtime as the last child, so it draws above the
            // blocks. It starts at 5 by 2 on the left middle anchor, coloured from the
            // ColorProfile.
            GameObject obj = new GameObject();
            var activeSlideRT = obj.AddComponent<RectTransform>();
            activeSlideRT.transform.SetParent(transform);
            activeSlideRT.name = "[slide]";
            activeSlideRT.SetAsLastSibling();
            RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(activeSlideRT);
            activeSlide = activeSlideRT.gameObject.AddComponent<Image>();
            var cp = AM3D.program.App.Setting.Get<ColorProfile>("Colors");

            activeSlide.color = cp["Toggle激活"];
            activeSlide.type = Image.Type.Sliced;
            var activeRect = activeSlide.rectTransform;
            activeRect.pivot = new Vector2(0, 0.5f);
            activeRect.anchorMin = activeRect.anchorMax = new Vector2(0, 0.5f);
            activeRect.sizeDelta = new Vector2(5, 2);

            // Clicking the first block makes it the initial selection.
            toggles[0].SendClick();
        }


        /// <summary>
        /// index is zero-based into toggles, one less than the number passed to each block.
        /// </summary>
        internal void SwitchEditor(int index)
        {
            toggles[index].SendClick();
        }
        private void onSetActivedToggle(ToggleUI actived)
        {
            if (animCoroutine != null)
            {
                animCoroutine.Kill();
            }
            animCoroutine = CoroutineProcessor.Begin(tweenAnimates(actived), "__主动画_切换编辑");
        }

        /// <summary>
        /// A two-phase move taking 0.2 s. In the first 0.1 s the indicator goes halfway and
        /// stretches to half the horizontal distance; in the second it reaches the target and
        /// shrinks to a square of its height. E.g. from x 60 to x 180 at height 2, it passes x 120
        /// at width 60, then ends at 180 sized 2 by 2.
        /// </summary>
        private IEnumerator tweenAnimates(ToggleUI actived)
        {
            float time = 0.2f;

            Vector2 toffset = new Vector2(50, 9);
            var rect = activeSlide.rectTransform;
            var linePosition = rect.anchoredPosition;
            var to = actived.Rect.anchoredPosition + toffset;
            var lastSize = rect.sizeDelta;
            var destinateSize = new Vector2(lastSize.y, lastSize.y);

            //第一次动画为快速增大收缩

            var asingm = 0.5f;
            var cmp = 1 - asingm;
            var maxSize = new Vector2(Mathf.Abs(to.x - linePosition.x) * cmp, lastSize.y);
            var positionC = linePosition + (to - linePosition) * asingm;
            //第二次收缩移动


            float time2 = time * asingm;
            float time3 = time - time2;

            UIAnim.tween(rect, linePosition, positionC, Strong.PropertyInfo<RectTransform, Vector2>(rr => rr.anchoredPosition, null), time2, "tween...");
            UIAnim.tween(rect, lastSize, maxSize, Strong.PropertyInfo<RectTransform, Vector2>(rr => rr.sizeDelta, null), time2, "tween...");
            yield return new WaitForSeconds(time2);

            UIAnim.tween(rect, positionC, to, Strong.PropertyInfo<RectTransform, Vector2>(rr => rr.anchoredPosition, null), time3, "tween...");
            UIAnim.tween(rect, maxSize, destinateSize, Strong.PropertyInfo<RectTransform, Vector2>(rr => rr.sizeDelta, null), time3, "tween...");
            yield return new WaitForSeconds(time3);

            // The extra pause before clearing animCoroutine means a switch during it still kills
            // this sequence.
            yield return new WaitForSeconds(0.1f);

            animCoroutine = null;
        }

        /// <summary>
        /// Places the block at the caret with a left middle pivot, then advances the caret by its
        /// width plus spacing. The block gets its 1-based number and whether it is first or last.
        /// </summary>
        private void AppendEditorBlock(MovieDirectorEditorBase editor, int i, ref Vector2 caret, bool last)
        {
            var block = Instantiate(prefab, transform);
            block.name = editor.PropertyPanelName;
            block.SetActivedEditor(editor, i + 1);
            block.SetNavState(i == 0, last);
            block.onValueChanged.AddListener(activeEditor(editor));
            block.Rect.anchorMin = block.Rect.anchorMax = block.Rect.pivot = new Vector2(0, 0.5f);
            block.Rect.anchoredPosition = caret;
            caret = caret + Vector2.right * block.Rect.rect.width;
            caret.x += spacing;
            toggles.Add(block);
            UnityGUIFramework.Essential.ToggleGroup.TeamUp(block);
        }

        /// <summary>
        /// Only the switch-on raises onActiveEditor, so the block the group turns off does not
        /// report its editor.
        /// </summary>
        private UnityAction<bool> activeEditor(MovieDirectorEditorBase editor)
        {
            return (bool val) =>
            {
                if (val)
                {
                    onActiveEditor?.Invoke(editor);
                }
            };
        }
    }
}
