namespace PeldaRel
{
    /// <summary>
    /// Kind of a material property stored in a font style: how its value is applied to the
    /// material.
    /// </summary>
    public enum ShaderPropertyType
    {
        Unknow,
        Float,
        Texture,
        Color,
        Keyword
    }
}
