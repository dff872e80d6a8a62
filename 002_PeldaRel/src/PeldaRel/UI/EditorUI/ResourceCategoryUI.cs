/*
 * Pooled toggle for one resource category tab. Prepare finds its text and background image,
 * activates it and applies the Normal colours. Renew then sets its name and width from the
 * category and joins it to a toggle group. Each toggle state change cross-fades the text and
 * background to colours looked up by state name in two ColorProfile settings.
 */
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceCategoryUI : ToggleUI,IObjectPoolObject
    {
        internal Text txt;
        internal Image graphic;

        protected override void Start()
        {
            base.Start();
            onStateChanged.AddListener(toggleStateChanged);
        }

        void toggleStateChanged(ToggleState state)
        {
            // CrossFadeColor tints on top of the graphic's own colour, so both are reset to white
            // and the fade lands exactly on the profile colours.
            txt.color = Color.white;
            graphic.color = Color.white;
            var colors = AM3D.program.App.Setting.Get<ColorProfile>("素材分类Toggle颜色");
            var fcolors = AM3D.program.App.Setting.Get<ColorProfile>("素材分类Toggle字体颜色");
            // Black remains the colour for any state not listed in the switch.
            Color color = Color.black;
            Color fcolor = Color.black;
            switch (state)
            {
                case ToggleState.Normal:
                    color = colors["Normal"];
                    fcolor = fcolors["Normal"];
                    break;
                case ToggleState.Hovered:
                    color = colors["Hovered"];
                     fcolor = fcolors["Hovered"];
                    break;
                case ToggleState.Actived:
                    color = colors["Actived"];
                     fcolor = fcolors["Actived"];
                    break;
                case ToggleState.Disabled:
                    color = colors["Disabled"];
                    fcolor = fcolors["Disabled"];
                    break;
                default:
                    break;
            }
            // Fades over 0.15 seconds, ignoring time scale and including alpha.
            var duration = 0.15f;
            txt.CrossFadeColor(fcolor, duration, true, true);
            graphic.CrossFadeColor(color, duration, true, true);

        }

        /// <summary>
        /// The references are looked up once and kept. toggleStateChanged depends on them, and the
        /// Normal colours are applied right away.
        /// </summary>
        public void Prepare()
        {
            if (txt == null)
            {
                txt = GetComponentInChildren<Text>(true);
            }

            if (graphic == null)
            {
                graphic = GetComponent<Image>();
            }
            gameObject.SetActive(true);
            toggleStateChanged(ToggleState.Normal);
        }

        /// <summary>
        /// Only deactivates the object; the references found in Prepare stay for reuse.
        /// </summary>
        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        internal void Renew(ResourceCategory cat)
        {
            // Both the label and the object name take the category name. The tab is anchored along
            // the left edge at full height, with width set to the text's preferred width plus 14;
            // a 60-pixel label gives a 74-pixel tab.
            name = txt.text = cat.name;
            var width = txt.preferredWidth;
            var rect = Rect;
            rect.anchorMin = (rect.pivot = Vector2.zero);
            rect.anchorMax = Vector2.up;
            rect.offsetMin = (rect.offsetMax = Vector2.zero);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width + 14);
            // Moving to the last sibling keeps tabs in the order they are renewed.
            transform.SetAsLastSibling();
            UnityGUIFramework.Essential.ToggleGroup.TeamUp(this);
        }

        public void OnInstantiate()
        {
            EvravelDebug.TipsWarning("考虑检查一下资源是否存在应用的丢失");
        }

        /// <summary>
        /// Adds pixel to the current width; a negative value shrinks it.
        /// </summary>
        public void ExpandWidth(float pixel)
        {
            var width = Rect.rect.width;
            width += pixel;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }
    }
}
