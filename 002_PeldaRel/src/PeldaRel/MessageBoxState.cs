namespace PeldaRel
{
    /// <summary>
    /// State shown by a progress message box.
    /// </summary>
    public enum MessageBoxState
    {
        Working,
        Success,
        Failure
    }
}
