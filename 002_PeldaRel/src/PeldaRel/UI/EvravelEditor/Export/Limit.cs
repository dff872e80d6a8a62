namespace PeldaRel.UI.EvravelEditor.Export
{
    /// <summary>
    /// Account level an export option needs.
    /// </summary>
    public enum Limit
    {
        free,
        particularly,
        vip
    }
}
