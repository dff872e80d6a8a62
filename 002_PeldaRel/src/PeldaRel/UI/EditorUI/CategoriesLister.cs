/*
 * Builds the category dropdown. Each ResourceCategory becomes an option labelled with its name.
 * After the items are drawn, the lister sizes its parent panel by hand so that the panel fits the
 * displayed rows.
 */
using System;
using System.Linq;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI.Common;
using static PeldaRelEditor;

namespace PeldaRel.UI.EditorUI
{
    class CategoriesLister : DropdownLister<ResourceCategory>
    {
        internal DropDownPanelUI Parent;

        // 如果变化的话, 调整一下容器的大小
        protected override void DrawItems()
        {
            base.DrawItems();
            // 由于Parent 隐藏了布局, 因此从代码部分: 调整容器的高度
            var height = ((Size.y + Spacing.y) * alreadyDisplayed.Count) - Spacing.y + 10;
            Parent.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            Parent.Rect.anchoredPosition = Vector2.down * 5;
        }

        protected override DropdownOption CraeteFrom(ResourceCategory data)
        {
            return new ResourceCategoryOption(data);
        }
    }

    class ResourceCategoryOption : DropdownOption
    {
        public ResourceCategory Data { get; }
        public ResourceCategoryOption(ResourceCategory data)
        {
            this.Data = data;
            OptionName = data.name;
        }
    }

    class ResourceCategoryOptionLi : DropDownTextLi
    {
    }
}
