/*
 * Contract for a file node that copies its contents into a Stream and lists dependencies as
 * strings.
 */
using System.Collections.Generic;
using System.IO;

namespace CalraRio.FIO
{
    public interface FIO_File : fioContent
    {
        string Path { get; }
        string Name { get;  }
        string Extension { get; }
        string RelativePath { get; }
        void CopyThisTo(Stream s);
        List<string> ListDependence();
    }
}
