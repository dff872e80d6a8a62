/// <summary>
/// Empty class with no members; it only declares the type name.
/// </summary>
public class CanvasLayerAnimateSystem
{
}
