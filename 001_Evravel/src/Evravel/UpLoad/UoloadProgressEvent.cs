namespace Evravel.UpLoad
{
    /// <summary>
    /// Upload progress, as a percentage from 0 to 100.
    /// </summary>
    public delegate void UoloadProgressEvent(float percent);
}
