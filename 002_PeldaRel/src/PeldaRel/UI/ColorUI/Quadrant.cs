namespace PeldaRel.UI.ColorUI
{
    /// <summary>
    /// Side of a button a panel opens on: 1 left or 2 right, plus 4 top or 8 bottom.
    /// </summary>
    public enum Quadrant
    {
        LeftTop = 1 + 4,
        RightTop = 2 + 4,
        LeftBottom = 1 + 8,
        RightBottom = 2 + 8
    }
}
