namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// File list order of the file dialog.
    /// </summary>
    public enum SortStatus
    {
        SortByNameInAsc,
        SortByNameInDes,
        SortByTimeInAsc,
        SortByTimeInDes,
        SortByLengthInAsc,
        SortByLengthInDes
    }
}
