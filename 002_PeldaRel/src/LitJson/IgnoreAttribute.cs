using System;

namespace LitJson
{
    /// <summary>
    /// Marks a field or property that is not written to or read from JSON.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}
