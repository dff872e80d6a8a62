/*
 * Wraps one AmbientLighting value so callers can read or replace it typed via Value or untyped via
 * Get and Set.
 */
using PeldaRel.Properties.Core;
namespace PeldaRel.Datas
{
    public class AmbientLightingProperty : IProperty<AmbientLighting>, IProperty, ExIProperty
    {
        AmbientLighting data;

        public AmbientLightingProperty(AmbientLighting data)
        {
            this.data = data;
        }

        public AmbientLighting Value
        {
            get
            {
                return data;
            }

            set
            {
                data = value;
            }
        }

        public string PropertyType => "AmbientLightingProperty";

        public int Height => 0;

        public int Location { get; set; }

        public object Get()
        {
            return Value;
        }

        public void OnValueChanged()
        {
            // Only logs a fixed tip; the stored value is untouched.
            EvravelDebug.Tips("改变光照并创建操作历史记录");
        }

        public void Set(object val)
        {
            // A non-AmbientLighting argument becomes null through the as cast and overwrites the
            // stored value.
            Value = val as AmbientLighting;
        }
    }
}
