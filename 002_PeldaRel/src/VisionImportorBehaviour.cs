
/*
 * Keeps a static reference to one host component placed on a newly created GameObject. Destroying
 * that component clears the reference.
 */
using UnityEngine;

public class VisionImportorBehaviour : MonoBehaviour
{
    internal static VisionImportorBehaviour instance;

    private void OnDestroy()
    {
        instance = null;
    }

    internal static void CreateInstance()
    {
        var engineObject = new GameObject("[Vision 3D Importer]");
        // Calling this again overwrites the reference but leaves the earlier object in place.
        instance = engineObject.AddComponent<VisionImportorBehaviour>();
    }
}
