/*
 * Builds a typed property from a reflected member's type, title and boxed getter and setter. The
 * CLR type name picks the wrapper: Single and Double give a float property, Int32 an int property
 * and Vector3 a 3D position property; any other name is logged and yields null. The title becomes
 * FieldName only when a property was created.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class PropertiesListor
    {
        #region Properties List
        internal static Property CreateProperty(Type type, DynamicPropertyAttribute dat, Func<object> getter, Action<object> setter)
        {
            var name = type.Name;
            Property property = null;
            // Matches on Type.Name alone, so float arrives as "Single" and double as "Double",
            // whatever the namespace.
            switch (name)
            {
                case "Single":
                case "Double":
                    // Convert.ToSingle narrows double values to float when they are read.
                    property = new HieProperty_float
                    {
                        Get = () => { return Convert.ToSingle(getter()); },
                        Set = (val) => { setter(val); }
                    };
                    break;

                case "Int32":
                    property = new HieProperty_int
                    {
                        Get = () => { return (int)getter?.Invoke(); },
                        Set = (val) => setter(val)
                    };
                    break;
                case nameof(Vector3):
                    property = new HieProperty_3DPosition
                    {
                        Get = () => { return (Vector3)getter(); },
                        Set = (val) => { setter(val); }
                    };
                    break;

                default:
                    EvravelDebug.Log($"'{name}' Can not create dyncmic properties.");
                    break;
            }
            if (property != null)
                property.FieldName = dat.title;
            return property;
        }
        #endregion
    }
}
