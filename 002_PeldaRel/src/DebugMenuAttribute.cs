/*
 * An attribute for methods that carries a menu name, exposed through the read-only MenuName
 * property.
 */
using System;
using UnityEngine;
using UnityGUIFramework.Core;

[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class DebugMenuAttribute : Attribute
{
	public DebugMenuAttribute(string menuName)
	{
		MenuName = menuName;
	}

	public string MenuName { get; }
}
