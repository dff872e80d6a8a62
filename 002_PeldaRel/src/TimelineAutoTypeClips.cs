/*
 * Serializable camera entry with an Inspector-hidden name and a DeepIndex, plus a contract for
 * deleting a ClipRange.
 */
using UnityEngine;
using Vision.MovieDirector;
[System.Serializable]
public struct RendererCamera {
	[HideInInspector]
	public string Name;


	public int DeepIndex;


               public Camera camera;
}

public interface TimelineAutoTypeClipHandler
{
	void Delete(ClipRange clip);
}
