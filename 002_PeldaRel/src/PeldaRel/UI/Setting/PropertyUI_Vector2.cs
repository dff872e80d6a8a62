/*
 * Edits a two-component property through two SettingInputBox fields with measured X and Y labels.
 * SetData sets the title and labels, lays out the row by label width and switches to Decimal mode.
 * It then applies the property's own limits, so those override the type defaults. onSetProperty
 * pushes the current vector into the boxes. Each box edit replaces one component of propertyValue
 * after dividing by scale, and RefreshData writes the whole vector to the property; box callbacks
 * are ignored while isSettingData is raised.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 矢量2，比如宽高
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/Vector2")]
    internal class PropertyUI_Vector2 : BaseItem<Property_Vector2>
    {
        [SerializeField] private TextResetElement titleItem;
        [SerializeField] private Text xName;
        [SerializeField] private Text yName;
        [SerializeField] private RectTransform propertyXRT;
        [SerializeField] private RectTransform propertyYRT;
        [SerializeField] private RectTransform xNameRT;
        [SerializeField] private RectTransform yNameRT;
        [SerializeField] private RectTransform XRT;
        [SerializeField] private RectTransform YRT;
        [SerializeField] private SettingInputBox X;

        [SerializeField] private SettingInputBox Y;

        [Header("NumberSetting")]
        [SerializeField] private float minNumber;
        [Header("NumberSetting")]
        [SerializeField] private float maxNumber;
        private NumberFieldType numberType;

        public NumberFieldType NumberType
        {
            get { return numberType; }
            set
            {
                numberType = value;
                // Each type sets the symbol and rounding on both boxes. Degree also limits to
                // 0..360, and Percentage limits to 0..1 with scale 100, so typing 50 stores 0.5;
                // Radian changes nothing.
                switch (value)
                {
                    case NumberFieldType.Integer:
                        SetSymbol("");
                        SetRound(0);
                        break;

                    case NumberFieldType.Decimal:
                        SetSymbol("");
                        SetRound(1);
                        break;

                    case NumberFieldType.Degree:
                        SetSymbol("°");
                        SetRound(0);
                        SetMinMax(0, 360);
                        break;

                    case NumberFieldType.Percentage:
                        SetSymbol("%");
                        SetRound(0);
                        SetMinMax(0, 1);
                        scale = 100f;
                        break;
                    case NumberFieldType.Radian:
                        break;
                }
            }
        }
        [SerializeField] private string symbol;
        /// <summary>
        /// Working copy of the vector: a box edit updates one component here, and the other
        /// component is kept from it.
        /// </summary>
        Vector2 propertyValue;//属性值本体
        private bool isSettingData = false;//赋值管理
        protected override void Start()
        {
            InitListener();
        }
        protected override void InitListener()
        {
            X.RefreshValue = RefreshBoxX;
            Y.RefreshValue = RefreshBoxY;
        }

        public override void SetData(Properties.Core.IProperty property)
        {
            isSettingData = true;
            base.SetData(property);
            titleItem?.SetText(Property.PropertyName);
            xName.text = Property.XName;
            yName.text = Property.YName;
            UpdateUIRectTransform();
            // NumberType comes before SetMinMax, so the property's Min and Max replace any limits
            // the type set.
            NumberType = NumberFieldType.Decimal;
            SetMinMax(Property.Min, Property.Max);
            // Seeds the working copy, so the first single-box edit keeps the other component's
            // real value.
            propertyValue = Property.Value;
            isSettingData = false;
        }

        protected override void onSetProperty()
        {
            Vector2 value =Property.Value ;
            X.SetNumber(value.x);
            Y.SetNumber(value.y);
        }

        /// <summary>
        /// 设置最大最小值
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void SetMinMax(float min, float max)
        {
            minNumber = min;
            maxNumber = max;
            // Both boxes share one range; the limits are also kept in the serialized fields.
            X.SetMinMax(min, max);
            Y.SetMinMax(min, max);
        }
        /// <summary>
        /// 设置单位
        /// </summary>
        /// <param name="symbol"></param>
        public void SetSymbol(string symbol)
        {
            X.SetSymbol(symbol);
            Y.SetSymbol(symbol);
        }
        /// <summary>
        /// 设置精度
        /// </summary>
        /// <param name="val"></param>
        private void SetRound(int val)
        {
            X.SetRound(val);
            Y.SetRound(val);
        }

        /// <summary>
        /// 动态调整符号部分的长度，取得X部分的实际长度，确保整个预制件符合文本的长度。
        /// </summary>
        private void UpdateUIRectTransform()
        {
            // Pixel gap used both inside each label-plus-box block and between the X and Y blocks.
            int space = 5;
            VisionHelper.MesureString(xName, xName.text, out float w0, out float h0);
            VisionHelper.MesureString(yName, yName.text, out float w1, out float h1);
            //调整名称部分的长度
            xNameRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w0 + 0);
            yNameRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w1 + 0);

            ////调整整体长度
            propertyYRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, YRT.rect.width + space + w1);
            // The X block is anchored left of the Y block by that block's width plus the gap. With
            // a box 60 wide and a label 12 wide, the Y block is 77 wide and X sits at -82.
            propertyXRT.anchoredPosition = new Vector2(-(propertyYRT.rect.width + space), 0);
            propertyXRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, XRT.rect.width + space + w0);

        }


        /// <summary>
        /// Divisor applied to box values; only the Percentage type changes it from 1.
        /// </summary>
        float scale = 1;

        private void RefreshBoxX(float value)
        {
            if (isSettingData) return;
            // With Percentage, scale is 100, so typing 25 in X stores 0.25 and keeps Y.
            propertyValue = new Vector2(value/scale, propertyValue.y);
            RefreshData();
        }

        private void RefreshBoxY(float value)
        {
            if (isSettingData) return;
            propertyValue =new Vector2(propertyValue.x,(value/ scale));
            RefreshData();
        }
        protected override void RefreshData()
        {
            // A missing property only logs, and base.RefreshData still runs.
            if (Property != null)
            {
                Property.Value = propertyValue;
            }
            else
            {
                EvravelDebug.LogError("属性为空");
            }
            base.RefreshData();
        }
    }
}
