/*
 * Two-component property with axis labels and a numeric range. It raises onValueChanged whenever a
 * different vector is assigned.
 */
using PeldaRel.Properties.Core;

namespace PeldaRel.Datas
{
    class Property_Vector2 : Property<UnityEngine.Vector2>
    {
        public override string PropertyName { get; }

        UnityEngine.Vector2 value;
        public override UnityEngine.Vector2 Value
        {
            get => value; set
            {
                // Unity's Vector2 equality is approximate, so a very small change may not count as
                // a change and fires nothing.
                if (value != this.value)
                {
                    EvravelDebug.Log($"设置【{PropertyName}】的属性值为：{value}");
                    this.value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
        public override void OnValueChanged()
        {
            onValueChanged.Invoke(Value);
        }


        internal string XName { get; private set; }
        internal string YName { get; private set; }
        /// <summary>
        /// Min and Max are only carried here; the setter does not clamp values to them.
        /// </summary>
        internal float Min { get; private set; }
        internal float Max { get; private set; }
        public UnityVector2Event onValueChanged = new UnityVector2Event();

        public Property_Vector2(string name, string xName = "X", string yName = "Y", float min = 0f, float max = 100f)
        {
            PropertyName = name;
            XName = xName;
            YName = yName;
            Min = min;
            Max = max;
        }
    }
}
