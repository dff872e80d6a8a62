/*
 * Uses reflection to gather an object's public const fields into a ReflectBlock, a name-keyed
 * dictionary of IReflectProperty entries that can itself be nested as an entry. Dessemble names
 * the block after the runtime type and hands it to FlushEntries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Reflection { 

internal partial class DessembleUtil
    {
        public void Dessemble(System.Object target)
        {
            // target must not be null, since GetType is called on it.
            Type objectType =target.GetType();
            TypeDessemble.ReflectBlock reflectBlock = new TypeDessemble.ReflectBlock();
            reflectBlock.blockName = objectType.Name;
            FlushEntries(reflectBlock, objectType, target);
        }

        private void FlushEntries(TypeDessemble.ReflectBlock entry, Type type,  object target)
        {
            FieldInfo[] fields = type.GetFields();
            PropertyInfo[] propertyInfos = type.GetProperties();
            foreach (var field in fields)
            {
                // Literal and not init-only selects const fields, so readonly and ordinary fields
                // are skipped. Dictionary.Add throws if a name is already present.
                if (field.IsLiteral && !field.IsInitOnly)
                {
                    entry.properties.Add(field.Name, Create(field, target));
                }
            }
        }
    }
    namespace TypeDessemble
    {
        public class ReflectBlock : IReflectProperty
        {
            public Dictionary<string, IReflectProperty> properties = new Dictionary<string, IReflectProperty>();
        }
    }
}
