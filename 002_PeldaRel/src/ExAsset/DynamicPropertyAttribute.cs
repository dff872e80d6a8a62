using System;

namespace ExAsset
{
    /// <summary>
    /// Marks a member that gets an inspector row: its title and the value it starts with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DynamicPropertyAttribute : Attribute
    {
        public string title;
        public object DefaultValue;
    }
}
