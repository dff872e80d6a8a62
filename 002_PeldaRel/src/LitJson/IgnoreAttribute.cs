using System;

namespace LitJson
{
    /// <summary>
    /// Marks a field or property that JSON (de)serialization leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class IgnoreAttribute : Attribute
    {
    }
}
