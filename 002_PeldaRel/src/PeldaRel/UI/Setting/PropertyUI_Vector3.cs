/*
 * Edits a three-component property through three SettingInputBox fields, with a separate path for
 * position properties. SetData picks set_value and get_value: for a Property_Position they write
 * the position and refresh its transform, otherwise they go through the bound Property. Box edits
 * change one component of tmp_Vector and only mark the item dirty, and the next Update applies
 * tmp_Vector once through Program.SafeRun. While the 3D editor is drag-moving, Update also reads
 * the target's position into tmp_Vector and the boxes each frame.
 */
using System;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;

namespace PeldaRel.UI.Setting
{
    [Alias( prefabName = "EditorUI/SettingUI/Item/Vector3")]    
    public class PropertyUI_Vector3 : BaseItem<Property_Vector3>
    {
        [SerializeField] private TextResetElement titleItem;
        [SerializeField] private SettingInputBox X;

        [SerializeField] private SettingInputBox Y;

        [SerializeField] private SettingInputBox Z;
        [Header("NumberSetting")]
        [SerializeField] private float minNumber;
        [SerializeField] private float maxNumber;

        NumberFieldType m_Type;
        [SerializeField] private string symbol;

        /// <summary>
        /// Set only when SetData receives a Property_Position; it also turns on the drag tracking
        /// in Update.
        /// </summary>
        Property_Position p_position;
        /// <summary>
        /// Pending vector shared by box edits, drag tracking and SafeSetValue.
        /// </summary>
        Vector3 tmp_Vector;
        /// <summary>
        /// 脏更新,错开当前帧防止过快输入
        /// </summary>
        bool isDirty = false;
        /// <summary>
        /// 数值调整最终适配
        /// </summary>
        Action<Vector3> set_value;
        /// <summary>
        /// 输入弹窗设置
        /// </summary>
        Func<Vector3> get_value;

        public NumberFieldType NumberType
        {
            set
            {
                m_Type = value;
                switch (value)
                {
                    case NumberFieldType.Integer:
                        SetSymbol("");
                        SetRoundai(0);
                        break;

                    case NumberFieldType.Decimal:
                        SetSymbol("");
                        SetRoundai(1);
                        break;

                    case NumberFieldType.Degree:
                        SetSymbol("°");
                        SetRoundai(0);
                        SetMinMax(0, 360);
                        break;

                    case NumberFieldType.Percentage:
                        SetSymbol("%");
                        SetRoundai(0);
                        SetMinMax(0, 1);
                        scale = 100f;
                        break;
                    case NumberFieldType.Radian:
                        break;
                }


            }
        }

        protected override void Start()
        {
            base.Start();
            // Decimal mode gives one decimal place; the serialized min and max are then applied to
            // all three boxes.
            NumberType = NumberFieldType.Decimal;
            SetMinMax(minNumber, maxNumber);
            X.RefreshValue = RefreshBoxX;
            Y.RefreshValue = RefreshBoxY;
            Z.RefreshValue = RefreshBoxZ;
        }

        /// <summary>
        /// 这里的事件方法不在脏更新中的影响
        /// </summary>
        private void Update()
        {
            if (isDirty)
            {
                // Cleared before the write, so only edits made after this point schedule another
                // one.
                isDirty = false;
                Program.SafeRun(SafeSetValue, "安全运行的时候发生了错误");
            }
            // Box numbers are refreshed from the dragged target each frame, which also overwrites
            // tmp_Vector.
            if (p_position != null && Editor.SceneRoot.ThreeDEditor.IsDragMoving)
            {
                tmp_Vector = p_position.Target.GetPosition();
                X.SetNumber(tmp_Vector.x);
                Y.SetNumber(tmp_Vector.y);
                Z.SetNumber(tmp_Vector.z);
            }

        }
        public override void SetData(IProperty property)
        {
            // The position branch skips base.SetData and calls onSetProperty itself to fill the
            // boxes.
            if (property is Property_Position)
            {
                p_position = property as Property_Position;
                set_value = (v) =>
                {
                    p_position.Value = v;
                    p_position.RefreshTransformData();
                };
                get_value = () => p_position.Value;
                titleItem?.SetText(p_position.PropertyName);
                onSetProperty();
            }
            else
            {
                base.SetData(property);
                set_value = (v) =>
                {
                    if (Property != null)
                    {
                        Property.Value = v;
                    }
                    else
                    {
                        EvravelDebug.LogError("属性为空");
                    }
                };
                get_value = () => Property.Value;
                titleItem?.SetText(Property.PropertyName);
            }
            // Seeds tmp_Vector, so a later edit of one box keeps the other two components.
            tmp_Vector = get_value();
        }

        private void SafeSetValue()
        {
            set_value(tmp_Vector);
            // Calls the base version directly, because this class's RefreshData only sets isDirty
            // and would just schedule another write.
            base.RefreshData();
        }

        protected override void onSetProperty()
        {
            Vector3 value = get_value();
            X.SetNumber(value.x);
            Y.SetNumber(value.y);
            Z.SetNumber(value.z);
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
            X.SetMinMax(min, max);
            Y.SetMinMax(min, max);
            Z.SetMinMax(min, max);
        }
        /// <summary>
        /// 设置单位
        /// </summary>
        /// <param name="symbol"></param>
        public void SetSymbol(string symbol)
        {
            X.SetSymbol(symbol);
            Z.SetSymbol(symbol);
            Y.SetSymbol(symbol);
        }

        #region 0.0，0.0，0.0
        float scale = 1;

        /// <summary>
        /// 刷新X的输入控件
        /// </summary>
        /// <param name="value"></param>
        private void RefreshBoxX(float value)
        {
            // Percentage sets scale to 100, so typing 50 stores 0.5.
            tmp_Vector.x = value / scale;
            RefreshData();
        }

        private void RefreshBoxY(float value)
        {
            tmp_Vector.y = value / scale;
            RefreshData();
        }
        private void RefreshBoxZ(float value)
        {
            tmp_Vector.z = value / scale;
            RefreshData();
        }
        private void SetRoundai(int val)
        {
            X.SetRound(val);
            Y.SetRound(val);
            Z.SetRound(val);
        }
        #endregion

        protected override void RefreshData()
        {
            // Several box edits in one frame collapse into a single write in the next Update.
            isDirty = true;

        }
    }
}
