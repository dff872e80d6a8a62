namespace PeldaRel.EditorUI
{
    /// <summary>
    /// Part of a selected timeline block that the pointer holds.
    /// </summary>
    public enum TrapPosition
    {
        left,
        right,
        center,
        none
    }
}
