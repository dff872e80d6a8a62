/*
 * Binds a colour-with-alpha property to a TextColorAlphaElement. SetData pushes the name, colour
 * and alpha into the element, and the element's DrawData callback writes picked colours back
 * through the Value wrapper. isSettingData is raised during SetData, so callbacks fired while the
 * element is being filled do not write back.
 */
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/ColorAlphaItem")]
    internal class PropertyUI_ColorAlpha : BaseItem<Property_ColorAlpha>
    {
        /// <summary>
        /// 赋值防止干扰
        /// </summary>
        private bool isSettingData = false;

        [SerializeField] private TextColorAlphaElement alphaElement;

        private Color Value
        {
            get
            {
                return Property.Value;

            }
            set
            {
                // Writes only when the colour differs, so repeating the current colour does not
                // touch the property.
                if (value!= Value)
                {
                    EvravelDebug.LogError("修改属性值");
                    Property.Value = value;
                }
              
            }
        }

        protected override void Start()
        {
            InitListener();
        }

        protected override void InitListener()
        {
            // Assigned rather than added, so this replaces any earlier callback on the element.
            alphaElement.DrawData = DrawData;
        }

        private void DrawData(Color color)
        {
            if (!isSettingData)
            {
                Value = color;
                RefreshData();
            }
        }
        protected override void RefreshData()
        {
            base.RefreshData();
        }

        public override void SetData(IProperty property)
        {
            isSettingData = true;
            base.SetData(property);
            alphaElement.SetText(Property.PropertyName);
            alphaElement.SetColor(Value);
            alphaElement.SetAlpha(Value.a);
            isSettingData = false;

        }

    }
}
