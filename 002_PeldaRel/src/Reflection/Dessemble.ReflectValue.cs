using System.Reflection;

namespace Reflection {

internal partial class DessembleUtil
    {
        /// <summary>
        /// The entry of one field: named after the field, holding its value on target.
        /// </summary>
        private IReflectProperty Create(FieldInfo field, object target)
        {
            return new TypeDessemble.ReflectValue
            {
                blockName = field.Name,
                value = field.GetValue(target)
            };
        }
    }
    namespace TypeDessemble
    {
        public class ReflectValue : IReflectProperty
        {
            public object value;
        }
    }
}
