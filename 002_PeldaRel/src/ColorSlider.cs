/*
 * A MonoBehaviour with empty Start and Update methods, so attaching it has no effect.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel;

public class ColorSlider : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
