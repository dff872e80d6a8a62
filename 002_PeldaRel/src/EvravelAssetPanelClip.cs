/*
 * Empty class with no members; it only declares the type.
 */
using UnityEngine;

public class EvravelAssetPanelClip
{

}
