namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// Where a 2D element (a subtitle) is anchored on the screen.
    /// </summary>
    public enum Position2DType
    {
        center,
        up,
        down,
        left,
        right
    }
}
