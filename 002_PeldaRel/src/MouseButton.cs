/// <summary>
/// Mouse buttons by the index that Input.GetMouseButton takes.
/// </summary>
public enum MouseButton
{
    Left = 0,
    Right = 1,
}
