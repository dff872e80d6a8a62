namespace PeldaRel.PowerPoint
{
    /// <summary>
    /// Steps of a PowerPoint import task.
    /// </summary>
    public enum LoadStatus
    {
        None,
        Logined,
        Policy,
        Uploading,
        WaitingForConvert,
        Downloading,
        Extraction,
        Complete,
        Cancelled,
        Error
    }
}
