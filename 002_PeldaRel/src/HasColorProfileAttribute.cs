using System;

/// <summary>
/// Marks a class that reads colours from a colour profile: the profile's name, its description, and
/// the entry the class reads.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class HasColorProfileAttribute : Attribute
{
    public string Name { get; }
    public string Description { get; }
    public string Key { get; }

    public HasColorProfileAttribute(string name, string description, string key)
    {
        Name = name;
        Description = description;
        Key = key;
    }
}
