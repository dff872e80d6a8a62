/*
 * Builds and manages the horizontal row of category toggles in the resource panel. AfterCheckUI
 * fetches the behaviour and toggle group, subscribes to toggle changes, prepares the item pool
 * once Element exists, and draws a placeholder option list. DrawOptions always puts a "全部" entry
 * in front of the given categories before passing the list to the behaviour. Toggle changes are
 * forwarded through OnActiveNewCategory, and isReady is a flag that ResourcePanelBehaviour sets
 * and reads to decide when item queries may run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;
using System;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Evravel.AnimizRest;
using Image = UnityEngine.UI.Image;
using ToggleGroup = UnityGUIFramework.Essential.ToggleGroup;

namespace PeldaRel.UI.EditorUI
{
    public class ResourcePanelCategory : UGUILayout
    {
        public ResourcePanelCategory() : base("分类", GetOptions())
        {

        }

        ObjectPool<ResourceCategoryUI> pool;
        ResourcePanelCategoryBehaviour component;
        private ToggleGroupUI toggleGroupUI;
        public ObjectPool<ResourceCategoryUI> Pool => pool;
        /// <summary>
        /// Receives the active toggle's name; ResourcePanelBehaviour matches that string against
        /// loaded category names.
        /// </summary>
        public Action<string> OnActiveNewCategory;

        /// <summary>
        /// Never set here; ResourcePanelBehaviour clears it before a category download and sets it
        /// once the new options are drawn.
        /// </summary>
        public bool isReady;
        /// <summary>
        /// With an empty array the result is a one-entry list holding only "全部"; with n categories
        /// it holds n + 1 entries in input order.
        /// </summary>
        public void DrawOptions(CategoryInfo[] categories)
        {
            var categoryAll = new ResourceCategory("全部");

            var lst = new List<ResourceCategory>();
            lst.Add(categoryAll);
            foreach (var cat in categories)
            {
                lst.Add(new ResourceCategory(cat));
            }

            TryList(lst);
        }

        private void TryList(List<ResourceCategory> lst)
        {
            component.UpdateDirty(lst);
        }

        /// <summary>
        /// The order matters: the toggle group and Source must exist before base setup and the pool
        /// check, and DrawOptions needs the component fetched here.
        /// </summary>
        protected override IEnumerator AfterCheckUI()
        {
            this.component = Element.RawComponent<ResourcePanelCategoryBehaviour>();
            this.toggleGroupUI = this.component.RawComponent<ToggleGroupUI>();
            this.toggleGroupUI.Group = new ToggleGroup();
            this.toggleGroupUI.onActiveToggleChanged.AddListener(onToggleWasSelectANewCat);
            this.component.Source = this;
            yield return base.AfterCheckUI();
            yield return SyncListAsync();
            this.DrawOptions(new CategoryInfo[]{
                new CategoryInfo(){ name = "全部"},
                new CategoryInfo(){ name = "付费"},
                new CategoryInfo(){ name = "免费"},
            });
        }

        private void onToggleWasSelectANewCat(ToggleUI activeToggle)
        {
            OnActiveNewCategory?.Invoke(activeToggle.name);
        }

        private IEnumerator SyncListAsync()
        {

#pragma warning disable
            // Yields one frame before looking at Element at all.
            yield return null;
#pragma warning restore
            while (!Element)
            {
                yield return new WaitForEndOfFrame();
            }

            checkObjectPool();
        }

        /// <summary>
        /// Builds the pooled item template only once: a grey sliced sprite background with a
        /// centred white label stretched over the whole item through zero offsets and full anchors.
        /// </summary>
        private void checkObjectPool()
        {
            if (pool == null)
            {
                EvravelDebug.Tips("为 '素材菜单分类显示' 重新生成了对象池.");
                ResourceCategoryUI instance = CreateBlankInstance<ResourceCategoryUI>();
                UGUILayoutOptions.MarkAsAutoLayoutElement(instance.gameObject);
                instance.Rect.SetAsDefaultValue();
                var rect = instance.Rect;
                Image img = instance.gameObject.AddComponent<Image>();
                img.sprite = ResMgr.Load<Sprite>("rectangle_r6");
                img.color = Color.gray;
                img.type = Image.Type.Sliced;
                GameObject txtObject = new GameObject("label");
                txtObject.transform.SetParent(instance.transform);
                RectTransform txtTransform = txtObject.AddComponent<RectTransform>();
                txtTransform.SetAsDefaultValue();
                txtTransform.anchorMin = Vector2.zero;
                txtTransform.anchorMax = Vector2.one;
                txtTransform.offsetMin = txtTransform.offsetMax = Vector2.zero;
                Text txt = txtObject.AddComponent<Text>();
                txt.SetAsDefaultValue();
                txt.alignByGeometry = true;
                txt.alignment = TextAnchor.MiddleCenter;
                txt.color = Color.white;
                instance.graphic = img;
                instance.txt = txt;
                // The template is handed to the pool together with this layout's Rect, and the
                // pool is kept for all later category drawings.
                pool = ObjectPool<ResourceCategoryUI>.Create(instance, Rect);
            }
        }

        private static UGUILayoutOption[] GetOptions()
        {
            return new UGUILayoutOption[]
            {
                UGUILayoutOptions.AutoLayoutHorizon(5f, AutoLayoutAlign.Vertical_Horizon_UpSide)
            };
        }

        /// <summary>
        /// Called by the resource panel before a keyword search so that no category toggle stays
        /// selected.
        /// </summary>
        internal void ResetSelectedCategory()
        {
            component.ResetSelectedCategory();
        }
    }
}
