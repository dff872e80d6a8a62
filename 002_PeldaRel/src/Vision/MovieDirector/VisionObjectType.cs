namespace Vision.MovieDirector
{
    /// <summary>
    /// The kind of object a hierarchy item stands for.
    /// </summary>
    public enum VisionObjectType
    {
    }
}
