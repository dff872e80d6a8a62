/*
 * Vector3 property with type key "3dposition", created by PropertiesListor for Vector3 members.
 */
using ExAsset;
using System;
using TMPro;
using UnityEngine;

[Obsolete("tobedel")]
public class HieProperty_3DPosition : Property<Vector3>
{
    public override string PropertyType => "3dposition";
}
