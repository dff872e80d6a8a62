/*
 * A resource-type toggle with an icon and a label, laid out at 40 by 48. Its template object is
 * built in code the first time and cached in EditorPageUI under prefabName, so later toggles reuse
 * it. After the base setup, checkMe pushes the icon and the toggle's name into the element.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using Toggle = UnityGUIFramework.Essential.Toggle;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceTypiesToggle : Toggle
    {
        private static string prefabName = "__custom__.Editor.ResourceTypiesToggle";

        string Icon;

        public ResourceTypiesToggle(string name, string icon) : base(name, prefabName, getCustomOptions())
        {
            Icon = icon;
        }

        private static UGUILayoutOption[] getCustomOptions()
        {
            UGUILayoutOption[] options = new UGUILayoutOption[] { UGUILayoutOptions.Size(40, 48, UGUILayoutOption.Align.Middle),
            UGUILayoutOptions.AutoLayoutElement()};
            return options;
        }

        protected override System.Collections.IEnumerator checkMe()
        {
            // The base setup has to finish first, since it creates the element that the next line
            // casts and fills.
            yield return base.checkMe();
            (Element as ResourceTypeToggle).UpdateDetails(Icon, name);
        }

        protected override ToggleUI GetCustomPrefab()
        {
            // The template is built only when no asset is cached under prefabName.
            if (!EditorPageUI.containsCustomAsset(prefabName))
            {
                GameObject item = new GameObject("ResourceTypiesToggle prefab");
                item.transform.SetParent(Parent.Rect);
                RectTransform item_rect = item.AddComponent<RectTransform>();
                Graphic itemBcakground = item.AddComponent<Image>();
                // Fully transparent but still a raycast target, so the whole area takes clicks.
                itemBcakground.color = new Color(0f, 0f, 0f, 0f);
                itemBcakground.raycastTarget = true;
                item_rect.SetAsDefaultValue();

                ResourceTypeToggle resourceTypiesToggle = item.AddComponent<ResourceTypeToggle>();

                GameObject icon = new GameObject("Icon");
                icon.transform.SetParent(item_rect);
                icon.AddComponent<RectTransform>().SetAsDefaultValue();
                Image iconImage = icon.AddComponent<Image>();
                resourceTypiesToggle.SetIconComponent(iconImage);

                GameObject label = new GameObject("Label");
                label.transform.SetParent(item.transform);
                label.AddComponent<RectTransform>().SetAsDefaultValue();
                Text labelText = label.AddComponent<Text>();
                labelText.SetAsDefaultValue();
                labelText.alignment = TextAnchor.MiddleCenter;
                resourceTypiesToggle.SetLabelComponent(labelText);

                // The template is deactivated so it is not shown itself.
                item.gameObject.SetActive(false);

                item_rect = icon.transform as RectTransform;
                // The icon is raised 6 units to make room for the label below.
                item_rect.anchoredPosition = new Vector2(0, 6f);

                item_rect = labelText.transform as RectTransform;
                // The label is anchored along the bottom edge at full width and is 20 units high.
                item_rect.pivot = item_rect.anchorMin = Vector2.zero;
                item_rect.anchorMax = Vector2.right;
                item_rect.offsetMin = item_rect.offsetMax = Vector2.zero;
                item_rect.sizeDelta = new Vector2(0f, 20f);

                EditorPageUI.addCustomAsset<ResourceTypeToggle>(resourceTypiesToggle, prefabName);
            }
            return EditorPageUI.getCustomAsset<ResourceTypeToggle>(prefabName);
        }
    }
}
