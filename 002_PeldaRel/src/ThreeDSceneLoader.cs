/*
 * Abstract contract for loading a static scene file additively, step by step, as a coroutine.
 */
using System.Collections;
using UnityEngine;

public abstract class ThreeDSceneLoader
{
	/// <summary>
	/// Returns an IEnumerator, so a caller can step through it or run it with StartCoroutine;
	/// stageName may be omitted.
	/// </summary>
	public abstract IEnumerator loadAdditveStaticSceneAsync(string file, VisionStaticObject root, string stageName = "");
}
