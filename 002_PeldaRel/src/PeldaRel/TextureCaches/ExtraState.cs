namespace PeldaRel.TextureCaches
{
    /// <summary>
    /// Progress of a video frame extraction.
    /// </summary>
    public enum ExtraState
    {
        begin,
        running,
        finished
    }
}
