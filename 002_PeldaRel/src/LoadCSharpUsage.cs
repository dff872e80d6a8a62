/*
 * Layout element that instantiates the USAGE prefab under the parent rect and wraps it in an empty
 * UIElement. It pins the element's anchors and pivot to the parent's bottom-right corner, 4 units
 * up.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel;

class LoadCSharpUsage : UGUILayout
{
	protected override IEnumerator CreateElements()
	{
		var go = Instantiate(ResMgr.Load<CSharpUsage>("EditorUI/Others/USAGE"), Parent.Rect);
		Element = go.gameObject.AddComponent<Component>();
		Rect.anchorMax = Rect.anchorMin = Rect.pivot = Vector2.right;
		Rect.anchoredPosition = Vector2.up * 4;
		yield break;
	}

	class Component : UIElement { }
}
