/*
 * An empty UGUILayout subclass that adds nothing to the base layout.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel;

public class HDRColorPage : UGUILayout
{
}
