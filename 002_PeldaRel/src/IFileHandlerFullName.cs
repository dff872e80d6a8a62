/// <summary>
/// A handler chosen by the file name alone; FileHandleFactoryDefault creates one of each.
/// </summary>
public interface IFileHandlerFullName : IFileHandler
{
}
