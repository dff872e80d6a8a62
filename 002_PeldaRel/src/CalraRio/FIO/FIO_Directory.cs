/*
 * Contract for a directory node that lists its child directories and files, each listing taking a
 * topOnly flag.
 */
namespace CalraRio.FIO
{
    public interface FIO_Directory : fioContent
    {
        string ParentPath { get; }
        string RelativePath { get; }
        string Name { get; }
        string Path{ get; }
        public FIO_Directory[] GetDirectories(bool topOnly);
        public FIO_File[] GetFiles(bool topOnly);
    }
}
