/// <summary>
/// Static object kinds, with Unknow first as the zero default.
/// </summary>
public enum VisionStaticObjectType
{
    Unknow,
    Element,
    Stage
}
