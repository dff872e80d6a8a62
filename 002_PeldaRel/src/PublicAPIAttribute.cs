using System;

/// <summary>
/// Marks a class as public API, with its description in Chinese and in English.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class PublicAPIAttribute : Attribute
{
    public string CN { get; }
    public string EN { get; }

    public PublicAPIAttribute(string cn, string en)
    {
        CN = cn;
        EN = en;
    }
}
