namespace PeldaRel.UI
{
    /// <summary>
    /// Export resolutions, valued as the resolution toggles of the export page.
    /// </summary>
    public enum ExportResolution
    {
        Custom = -1,
        p450 = 0,
        p720 = 1,
        p1080 = 2,
        UHD2_5K = 3,
        UHD4K = 4
    }
}
