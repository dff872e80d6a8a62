/*
 * Builds the layout for one asset card: a name label in a 24-unit strip at the bottom, with a
 * rounded background filling the space above it. CreateElements creates a ResourceContentBehaviour
 * as the element and then instantiates the label and the background in order. afterInstance then
 * adds a thumbnail RawImage inside the background, applies the theme colours, and gives the
 * behaviour its label, thumbnail and main graphic.
 */
using System.Collections;

using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

using UnityEngine;
using UnityEngine.UI;

using QualaDex.Serializable;

using Evravel.AnimizRest;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceContentDisplayer : UGUILayout
    {
        /// <summary>
        /// One material shared by every displayer, created lazily.
        /// </summary>
        private static Material m_RoundedUI;

        public static Material RoundedUI
        {
            get
            {
                // The Unity null check also rebuilds the material if it has been destroyed.
                if (!m_RoundedUI) m_RoundedUI = ResMgr.CreateRoundedUIMaterial(6f, 100f, 100f);
                return m_RoundedUI;
            }
        }

        AnimizAssetInfo info;
        Label txtField;
        UnityGUIFramework.Essential.Image bg;
        RawImage targetImage;
        ResourceContentBehaviour item;

        public ResourceContentDisplayer(AnimizAssetInfo info)
        {
            this.info = info;

            txtField =
                new Label(info.name, Color.white, 13, FontStyle.Normal, 1f, false,
                    TextAnchor.LowerCenter, HorizontalWrapMode.Overflow, VerticalWrapMode.Truncate,
                    null, false, true);
            AddElements(txtField);

            bg = new UnityGUIFramework.Essential.Image("rectangle_r6", "Image");
            AddElements(bg);
        }

        protected override IEnumerator CreateElements()
        {
            /* 实例化按钮行为执行脚本 */
            Element = item = CreateBlankInstance<ResourceContentBehaviour>();

            /* 实例化显示资源名称的标签面板 */
            yield return txtField.CheckUI();

            /* 资源背景修饰框 */
            yield return bg.CheckUI();

            /* 后续的处理指令 */
            yield return afterInstance();
        }

        protected IEnumerator afterInstance()
        {
            bg.SetImageMode(UnityEngine.UI.Image.Type.Sliced);
            var prof = ResMgr.GenericColors;

            /* 素材缩略图 */
            GameObject tnObj = new GameObject("Thumbnail");
            // The thumbnail sits inside the background and fills it with zero offsets.
            tnObj.transform.SetParent(bg.Rect);

            var tmRect = EvravelHelper.RawComponent<RectTransform>(tnObj);
            tmRect.SetAsDefaultValue();
            tmRect.pivot = tmRect.anchorMin = Vector2.zero;
            tmRect.anchorMax = Vector2.one;
            tmRect.offsetMin = tmRect.offsetMax = Vector2.zero;

            var imgComp = tnObj.AddComponent<RawImage>();
            targetImage = imgComp;
            // Every thumbnail gets the same shared rounded material instance.
            targetImage.material = RoundedUI; //渲染圆角UI材质

            //素材名称标签设置
            var pRect = txtField.Rect;
            {
                pRect.anchorMin = Vector2.zero;
                pRect.anchorMax = Vector2.right;
                pRect.pivot = Vector2.zero;
                pRect.offsetMin = Vector2.zero;
                pRect.offsetMax = Vector2.zero;
                // The label is 24 units tall and stretches along the bottom edge.
                pRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 24);
            }

            RectTransform tPanelRect = bg.Rect;
            tPanelRect.anchorMax = Vector2.one;
            tPanelRect.anchorMin = tPanelRect.pivot = Vector2.zero;
            // A 24-unit bottom offset starts the background exactly where the label strip ends.
            tPanelRect.offsetMin = Vector2.up * 24;
            tPanelRect.offsetMax = Vector2.zero;

            // Needs bg.Element, which exists only after bg.CheckUI has run in CreateElements.
            item.mainGraphic = bg.Element.GetComponent<Graphic>();

            item.mainGraphic.color = prof["素材背景填充"];
            txtField.Text.color = prof["素材标题颜色"];

            item.label = txtField.Text;
            item.thumbnail = imgComp;

            //更新材质参数
            {
                var tnUnit = targetImage.rectTransform;
                var tnMat = targetImage.material;

                // Uses the thumbnail rect after layout, with the same radius of 6 the material was
                // created with.
                ResMgr.UpdateRoundedUIProperties(tnMat, 6, tnUnit.rect);
            }

            yield return null;
        }
    }
}
