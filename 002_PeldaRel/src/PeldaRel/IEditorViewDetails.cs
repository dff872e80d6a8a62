using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// The scene view's camera rig as the view controller drives it.
    /// </summary>
    public interface IEditorViewDetails
    {
        Transform target { get; set; }

        ViewControlTarget mainCam { get; set; }

        void Run();

        Vector3 CalculateViewCenter(out float distance);

        void ReAsignCameraPosition(Vector3 pos, Quaternion rotation);

        void TookSnap();

        void RestoreSnap();

        Transform GetTarget();
    }
}
