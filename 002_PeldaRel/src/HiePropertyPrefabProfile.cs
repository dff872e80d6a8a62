/*
 * An editor-created asset holding a list of DynamicPropertyPrefab entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Evravel/动态属性预设")]
public class HiePropertyPrefabProfile : ScriptableObject
{
	public List<DynamicPropertyPrefab> prefabs = new List<DynamicPropertyPrefab>();
}
