/*
 * Fills the inherited hash and path maps, either by hashing a file or from a link's stored md5 and
 * file name.
 */
using PeldaRel.ExAssets;
public class MemoryDependencyLibrary : DependencyLibrary
{
    internal void Record(string filePath)
    {

        this.GetMD5(filePath);

    }

    internal void UpdateNew(VisionRawDataLink link)
    {
        Add( link.md5,link.originFileName);  
    }
}
