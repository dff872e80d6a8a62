namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// View mode of the file dialog's list.
    /// </summary>
    public enum FileViewingMethod
    {
        DetailedInformation,
        LargeIcon
    }
}
