/*
 * Serializable pair of a string Type and a CalraRio PropertyDrawer.
 */
using System;
using CalraRio;

[Serializable]
public struct DynamicPropertyPrefab
{
    public string Type;
    public PropertyDrawer Drawer;
}
