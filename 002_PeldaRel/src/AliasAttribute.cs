using System;

/// <summary>
/// Names the prefab of a UI component: UIMgr.Load and ResMgr.Load use prefabName as the
/// resource path instead of the type's name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class AliasAttribute : Attribute
{
    public string prefabName;
    public QualaDex.Core.ResourceRole resourceType;
}
