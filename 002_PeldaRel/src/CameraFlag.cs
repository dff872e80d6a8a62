/// <summary>
/// How the camera reaches a keyframe: cut to it or move to it.
/// </summary>
public enum CameraFlag
{
    Flash,
    Roaming,
    Undefine
}
