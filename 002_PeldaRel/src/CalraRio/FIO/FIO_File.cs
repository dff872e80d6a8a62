namespace CalraRio.FIO
{
    /// <summary>
    /// A file entry whose Path, Name and Extension are read-only to callers.
    /// </summary>
    public interface FIO_File : fioContent
    {
        string Path { get; }
        string Name { get;  }
        string Extension { get; }
    }
}
