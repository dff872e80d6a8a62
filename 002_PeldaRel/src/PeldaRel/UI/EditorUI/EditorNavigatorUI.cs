/*
 * Drives the step navigator: four toggles in a toggle group, each bound to one main editor, plus
 * back and next buttons that move between them. Start fetches the editors, turns on the first
 * toggle and only then attaches listeners. When any toggle turns on, its listener raises
 * OnActiveEditor, reads the current index back from the editor, recolors the toggles and updates
 * the buttons. Back and next only switch on a neighbouring toggle, so each route runs through that
 * same listener, with curIndex and lastActivedToggle as the shared state.
 */
using QualaDex.Serializable;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 步骤
    /// </summary>
    [Alias(prefabName = "EditorUI/TitleBar/Navigator")]
    class EditorNavigatorUI : UIElement
    {
        public UnityEvent<MovieDirectorEditorBase> OnActiveEditor = new editorBlockSelectEvent();
        [SerializeField] private ToggleGroup stepToggleGroup;
        [SerializeField] private Toggle buildScene, createAnimation, setShot, exportVideo;
        [SerializeField] private Button back, next;
        private MovieDirectorEditorBase[] baseEditors;
        private int curIndex = 0;
        private Toggle lastActivedToggle = null;
        protected override void Start()
        {
            // Toggles are bound to indices 0 to 3 below, so this array needs at least four
            // entries.
            baseEditors = PeldaRelEditor.Editor.GetMainEditors();
            // Runs before any listener is attached, so it raises no OnActiveEditor; the toggle
            // coloring and the disabled back button are set by hand right after.
            ActiveEditor(0);
            UpdateToggle();
            back.interactable = false;
            // Each listener is a closure over one editor, taken in step order from index 0 to 3.
            buildScene.onValueChanged.AddListener(ActiveEditor(baseEditors[0]));
            createAnimation.onValueChanged.AddListener(ActiveEditor(baseEditors[1]));
            setShot.onValueChanged.AddListener(ActiveEditor(baseEditors[2]));
            exportVideo.onValueChanged.AddListener(ActiveEditor(baseEditors[3]));
            back.onClick.AddListener(OnBack);
            next.onClick.AddListener(OnNext);
        }
        /// <summary>
        /// 激活编辑器
        /// </summary>
        /// <param name="index"></param>
        internal void ActiveEditor(int index)
        {
            // Only sets a toggle on; the group turns the old one off and the toggle's listener
            // does the rest. An index outside 0 to 3, such as -1 from back on the first step,
            // changes nothing.
            switch (index)
            {
                case 0:
                    buildScene.isOn = true; break;
                case 1:
                    createAnimation.isOn = true; break;
                case 2:
                    setShot.isOn = true; break;
                case 3:
                    exportVideo.isOn = true; break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 后退
        /// </summary>
        private void OnBack()
        {
            ResetButton(back);
            ActiveEditor(curIndex - 1);
        }
        /// <summary>
        /// 下一步
        /// </summary>
        private void OnNext()
        {
            ResetButton(next);
            ActiveEditor(curIndex + 1);
        }
        /// <summary>
        /// 重置前后按钮
        /// </summary>
        /// <param name="button">按钮</param>
        private void ResetButton(Button button)
        {
            // Switching interactable off and back on makes the Selectable redo its state
            // transition, so the clicked button does not keep its pressed or highlighted look.
            button.interactable = false;
            button.interactable = true;
        }
        /// <summary>
        /// 激活编辑器(如果当前步骤开启，则代表编辑器激活）
        /// </summary>
        /// <param name="editorBase">步骤编辑器</param>
        private UnityAction<bool> ActiveEditor(MovieDirectorEditorBase editorBase)
        {
            return (value) =>
            {
                // Toggles turning off are ignored; in the group, the outgoing toggle reports false
                // while the new one reports true.
                if (value)
                {
                    OnActiveEditor?.Invoke(editorBase);
                    // The index is read back from the editor's CurrentEditor rather than taken
                    // from editorBase, so it reflects whatever the OnActiveEditor handlers left
                    // current.
                    curIndex = GetCurEditorIndex();
                    UpdateToggle();
                    UpdateBackAndNext();
                }
            };
        }
        /// <summary>
        /// 获取当前编辑器下标
        /// </summary>
        /// <returns></returns>
        private int GetCurEditorIndex()
        {
            // Linear search. If the current editor is not one of the main editors, the result is
            // baseEditors.Length, e.g. 4, which UpdateBackAndNext treats like a middle step.
            int index = 0;
            for (; index < baseEditors.Length; index++)
            {
                if (PeldaRelEditor.Editor.CurrentEditor == baseEditors[index])
                {
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// 更新开关
        /// </summary>
        private void UpdateToggle()
        {
            // Returns the previous step to grey and makes it clickable again before the new one is
            // marked.
            if (lastActivedToggle != null)
            {
                lastActivedToggle.interactable = true;
                var color = new Color(0.470f, 0.470f, 0.470f);
                SetColor(color, color);
            }
            Toggle newActivedToggle = stepToggleGroup.ActiveToggles().FirstOrDefault();
            // With no active toggle, the old one stays greyed and lastActivedToggle keeps pointing
            // to it.
            if (newActivedToggle == null)
            {
                EvravelDebug.LogError("获取当前激活的开关失败");
                return;
            }
            lastActivedToggle = newActivedToggle;
            var selectedColor = new Color(0.01f, 0.58f, 1);
            SetColor(selectedColor, selectedColor);
            // The active step is made non-interactable, so clicking it again does nothing.
            lastActivedToggle.interactable = false;
        }
        /// <summary>
        /// 设置开关颜色
        /// </summary>
        /// <param name="iconColor">图标颜色</param>
        /// <param name="textColor">文字颜色</param>
        private void SetColor(Color iconColor, Color textColor)
        {
            // Expects child objects named "Icon" and "Label" that carry an Image and a Text. It
            // always acts on lastActivedToggle, so that field must be set first.
            lastActivedToggle.transform.Find("Icon").GetComponent<Image>().color = iconColor;
            lastActivedToggle.transform.Find("Label").GetComponent<Text>().color = textColor;
        }
        /// <summary>
        /// 更新前/后按钮
        /// </summary>
        private void UpdateBackAndNext()
        {
            // With four editors, index 0 disables back, 3 disables next, and 1 and 2 enable both.
            // With a single editor the first branch wins and next stays enabled.
            if (curIndex == 0)
            {
                back.interactable = false;
                next.interactable = true;
                return;
            }
            if (curIndex == baseEditors.Length - 1)
            {
                back.interactable = true;
                next.interactable = false;
                return;
            }
            back.interactable = true;
            next.interactable = true;
        }
    }
}
