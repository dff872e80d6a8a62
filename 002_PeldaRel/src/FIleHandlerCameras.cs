/*
 * Claims file names ending in "CameraGroups.json" and turns them into a CameraConfigFile parented
 * to the global cache root.
 */
using Vision.MovieDirector;
using static Timeline_Camera;
using PeldaRel;

public class FIleHandlerCameras : IFileHandlerFullName
{
    public bool CanHandle(string fileName)
    {
        return fileName.EndsWith("CameraGroups.json");
    }


    public VisionFile Generate(string fileName)
    {
        return new CameraConfigFile(fileName ) { parent = GlobalCacheMgr.cache.Root } ;
    }



}
