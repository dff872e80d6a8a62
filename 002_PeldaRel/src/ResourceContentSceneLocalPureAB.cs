/*
 * Scene content backed by a local asset bundle file. CreateFromFile returns null when the path
 * does not exist. Otherwise the private constructor stores the path as both FileName and
 * referenceFile. Destroy removes the held Scene object when it is set.
 */
using Assimp;
using UnityEngine;


public class ResourceContentSceneLocalPureAB : ResourceContentScene
{
    private Transform root;
    private string referenceFile;

    private ResourceContentSceneLocalPureAB(string assetsbundle)
    {
        FileName = referenceFile = assetsbundle;
    }

    public override void Destroy()
    {
        if (Scene)
            Object.Destroy(Scene);
    }

    public static ResourceContentSceneLocalPureAB CreateFromFile(string bundleName)
    {
        return System.IO.File.Exists(bundleName) ? new ResourceContentSceneLocalPureAB(bundleName) : null;
    }
}
