/*
 * Enumerations for scene source kinds and player states: seek, playing or rendering.
 */
using UnityEngine;
using Vision.MovieDirector;


public enum SceneSourceType
{
	Unknow, AssetBundle, VMap, Fbx, Vscene
}

public enum PlayerState
{
	Seek, Playing, Rendering
}
