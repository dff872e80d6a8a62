namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// What the file dialog is opened for.
    /// </summary>
    public enum FileBrowserMode
    {
        OpenFile,
        SaveFile,
        SelectFolder,
        ClickFile
    }
}
