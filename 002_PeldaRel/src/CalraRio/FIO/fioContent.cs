namespace CalraRio.FIO
{
    /// <summary>
    /// Common base of the entries a manager holds: files and directories.
    /// </summary>
    public interface fioContent
    {
    }
}
