/*
 * Describes shader properties and their default values, keeping each value as a string array so
 * Unity can serialize it. The constructors format each component with ToString, and the To*
 * converters parse it back with float.Parse, both under the current culture.
 */
using System;
using UnityEngine;

public class ShaderProfile
{
    public ShaderProfileProperty[] properties;
}

[Serializable]
public class ShaderProfileProperty
{
    public ShaderProfilePropertyType Type;
    public string PropertyName;
    public ShaderProfilePropertyValue DefaultValue;
}

[Serializable]
public class ShaderProfilePropertyValue
{
    public string[] args;

    public ShaderProfilePropertyValue(Vector4 vector) =>
        this.args = new[] {vector.x.ToString(), vector.y.ToString(), vector.z.ToString(), vector.w.ToString(),};

    public ShaderProfilePropertyValue(Color color) =>
        this.args = new[] {color.r.ToString(), color.g.ToString(), color.b.ToString(), color.a.ToString(),};

    public ShaderProfilePropertyValue(float v) =>
        this.args = new[] {v.ToString()};

    public ShaderProfilePropertyValue(Vector2 vector) => this.args = new[] {vector.x.ToString(), vector.y.ToString()};

    /// <summary>
    /// Stores only the texture's name, or a null entry when texture is null.
    /// </summary>
    public ShaderProfilePropertyValue(Texture texture) => this.args = new[] {texture?.name};

    private bool isWorkable() => this.args is {Length: not 0};

    /// <summary>
    /// Needs at least four args in r, g, b, a order, as the Color constructor writes them.
    /// </summary>
    public Color ToColor() {
        var r = float.Parse(this.args[0]);
        var g = float.Parse(this.args[1]);
        var b = float.Parse(this.args[2]);
        var a = float.Parse(this.args[3]);
        return new Color(r, g, b, a);
    }

    public Vector4 ToVector() {
        var x = float.Parse(this.args[0]);
        var y = float.Parse(this.args[1]);
        var z = float.Parse(this.args[2]);
        var w = float.Parse(this.args[3]);
        return new Vector4(x, y, z, w);
    }

    /// <summary>
    /// args[0] becomes the Vector2's x and args[1] its y, the same order the Vector2 constructor
    /// uses.
    /// </summary>
    public Vector2 ToRange() {
        var y = float.Parse(this.args[0]);
        var x = float.Parse(this.args[1]);
        return new Vector2(y, x);
    }

    /// <summary>
    /// Returns 0 instead of throwing when args is null or empty.
    /// </summary>
    public float ToFloat() => this.isWorkable() ? float.Parse(this.args[0]) : 0;
}
