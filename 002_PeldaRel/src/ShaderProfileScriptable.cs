/*
 * A Unity asset that holds the same kind of property list as ShaderProfile.
 */
using UnityEngine;

public class ShaderProfileScriptable : ScriptableObject
{
    public ShaderProfileProperty[] properties;
}
