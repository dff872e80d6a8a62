/*
 * At Start, caches the Camera on the same GameObject; without one, only this component is
 * destroyed.
 */
using UnityEngine;

public class SceneCameraPropertiesSyncor : MonoBehaviour
{
    private Camera myCamera;
    private void Start()
    {
        myCamera = GetComponent<Camera>();
        if(!myCamera)
            Destroy(this);
    }

    internal void UpdateViewRect(int width, int height)
    {
    }
}
