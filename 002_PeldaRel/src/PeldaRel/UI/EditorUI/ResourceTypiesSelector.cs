/*
 * Vertical navigation column with one toggle per resource type and a sliding bar that marks the
 * active toggle. Once the UI is built, `AfterCheckUI` collects the cloud resources of four editors
 * and adds one toggle per distinct resource `Name`. When the toggle group reports a new active
 * toggle, the bar tweens to its height and `onSelectTypeChanged` fires with that toggle's name,
 * which is also stored as the selected type. `UpdateResources` shows only the toggles named in the
 * given array and selects the first entry after a 0.125 s delay.
 */
using System.Collections.Generic;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Strong = H5.Strong;
using UnityEngine.Serialization;
using Essential = UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    class ResourceTypiesSelectEvent : UnityEvent<string>
    {
    }

    class ResourceTypiesSelector : UGUILayout
    {
        public ResourceTypiesSelectEvent onSelectTypeChanged = new ResourceTypiesSelectEvent();
        private Essential.Image activeSlide;
        AnimateTask slideAnim;

        // Toggle 选中后出现的选中效果
        internal ToggleGroupUI toggleGroupUI;

        private string selectedType = "";

        private List<ResourceTypiesToggle> toggles = new();

        /// <summary>
        /// Keyed by resource `Name`; the first resource added under a name keeps the toggle.
        /// </summary>
        internal Dictionary<string, ResourceTypiesToggle> addedToggles = new();
        private Dictionary<string, mResources> addedRes = new();

        public ResourceTypiesSelector() : base("类型选择器", GetOptions())
        {
            activeSlide = new Essential.Image("Editor_Nav_SelectedSlide", "ActivedSlide", 
                UGUILayoutOptions.Size(1, 1, UGUILayoutOption.Align.Center)
                );

            AddElements( activeSlide );

        }

        /// <summary>
        /// Expects at least one entry, because the first entry's name is selected.
        /// </summary>
        internal void UpdateResources(mResources[] ress)
        {
            tryEnableToggles(ress);
            string first = ress[0].Name;
            CoroutineProcessor.Begin(enableSelectedTypeLater(first), "使能第一个素材列表");
        }

        System.Collections.IEnumerator enableSelectedTypeLater(string first)
        {
            yield return new WaitForSeconds(0.125f);
            SetTypiesSelected(first);
        }

        private void tryEnableToggles(mResources[] ress)
        {
            List<string> resNames = new List<string>();
            foreach (var res in ress)
            {
                resNames.Add(res.Name);
            }
            foreach (ResourceTypiesToggle toggle in addedToggles.Values)
            {
                // Matching is by the toggle object's name against the resource names.
                toggle.Element.gameObject.SetActive(resNames.Contains(toggle.name));
            }
        }

        /// <summary>
        /// Names already present are skipped. Each new toggle's UI is built by a coroutine, so it
        /// is not usable right away.
        /// </summary>
        private void tryAppendResToggle(mResources res)
        {
            if (!addedToggles.ContainsKey(res.Name))
            {
                ResourceTypiesToggle toggle = new ResourceTypiesToggle(res.Name, res.Icon);
                toggle.Parent = this;
                addedToggles.Add(res.Name, toggle);
                addedRes.Add(res.Name, res);
                CoroutineProcessor.Begin(toggle.CheckUI(), "__create_toggle");
            }
        }

        /// <summary>
        /// The bar is placed at x 0, at the toggle's y + 5, with a size of 3×36, and is tweened
        /// from its current rect over 0.125 s before the selection is reported.
        /// </summary>
        internal void toggleChanged(ToggleUI actived)
        {
            var toggleOffset = actived.Rect.GetRectOffset();
            activeSlide.SetNativeSize();
            activeSlide.SetImageMode(UnityEngine.UI.Image.Type.Sliced);
            var rect = this.activeSlide.Rect.GetRectOffset();
            rect.position = new Vector2(0, toggleOffset.position.y + 5);
            rect.size = new Vector2(3, 36);
            var C = AM3D.program.App.Setting.Get<ColorProfile>("Colors");
            activeSlide.SetColor(C["Toggle激活"]);
            slideAnim = UIAnim.tween(activeSlide, activeSlide.Rect.GetRectOffset(), rect, Strong.MemberInfo((Essential.Image img) => img.TargetRect), 0.125f, "tween...");
            setActivedToggle(actived);
        }

        /// <summary>
        /// The base call must finish first so that `Element` and its toggle group exist before the
        /// listener is attached.
        /// </summary>
        protected override System.Collections.IEnumerator CreateElements()
        {
            yield return base.CreateElements();

            toggleGroupUI = Element.RawComponent<ToggleGroupUI>();
            if (!toggleGroupUI)
            {
                Debug.LogError("this should not happen");
                yield break;
            }
            this.toggleGroupUI.onActiveToggleChanged.AddListener(toggleChanged);

        }

        protected override System.Collections.IEnumerator AfterCheckUI()
        {
            yield return null;
            // The editors are scanned in this order, so a `Name` shared by several editors takes
            // its toggle and resource from the first one.
            System.Action<ConstructionEditor> A = (ConstructionEditor editor) =>
            {
                foreach (var res in editor.cloudResource)   //遍历每个素材的类型
                {
                    tryAppendResToggle(res);
                }
            };
            Program.SafeRun(A, PeldaRelEditor.Editor.StageEditor, "安全运行的时候发生了错误");
            Program.SafeRun(A, PeldaRelEditor.Editor.SceneEditor, "安全运行的时候发生了错误");
            Program.SafeRun(A, PeldaRelEditor.Editor.CanvasEditor, "安全运行的时候发生了错误");
            Program.SafeRun(A, PeldaRelEditor.Editor.BuildBoardEditor, "安全运行的时候发生了错误");

            EvravelDebug.Tips("收集所有类型的编辑器资源列表完成");
        }

        private void setActivedToggle(ToggleUI actived)
        {
            selectedType = actived.name;
            onSelectTypeChanged.Invoke(actived.name);
        }

        /// <summary>
        /// An unknown type makes the dictionary indexer throw; the null checks only cover a stored
        /// toggle or component that is null.
        /// </summary>
        public void SetTypiesSelected(string type)
        {
            addedToggles[type]?.ToggleCom?.SetIsOn(true);
        }
        public string GetTypySelected()
        {

            return selectedType;
        }
        
        /// <summary>
        /// Sets a fixed 60 px width, stacks children vertically, and uses a themed background
        /// color.
        /// </summary>
        private static UGUILayoutOption[] GetOptions()
        {
            var C = AM3D.program.App.Setting.Get<ColorProfile>();
            return new UGUILayoutOption[]
            {
                UGUILayoutOptions.Width(60),
                UGUILayoutOptions.AutoLayoutVertical(),
                UGUILayoutOptions.Background(C["主窗体背景色2"], "navi_view_background"),
            };
        }
    }
}
