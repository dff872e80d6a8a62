using System;

/// <summary>
/// Names the clip type a CharacterDataTypeHandler reads, for handlers whose base does not carry it
/// as a generic argument.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class CustomDataHandlerAttribute : Attribute
{
    public Type targetType;
}
