/*
 * Three-component vector property with a fixed display name; its change hook only logs a warning.
 */
using System;
using UnityEngine;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;

namespace PeldaRel.Datas
{
    public class Property_Vector3 : Property<Vector3>
    {
        public override string PropertyName { get; } = "3D向量";

        public Property_Vector3(Func<Vector3> get , Action<Vector3> set) 
        {
        }

        public override void OnValueChanged()
        {
            EvravelDebug.LogWarning("value changed");
        }
    }
}
