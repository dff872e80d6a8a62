namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// Background variant of a tab: alone, or first, middle or last of a row.
    /// </summary>
    public enum TabType
    {
        one,
        left,
        center,
        right
    }
}
