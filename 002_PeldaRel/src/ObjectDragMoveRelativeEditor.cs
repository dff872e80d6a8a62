using UnityEngine;

/// <summary>
/// Scene point picker. After PickPosition, the next left click in the scene view puts the
/// binder's point where the pointer ray hits the scene (plus hitPointOffset) and hands it to
/// changeCallback; a right click or Escape cancels.
/// </summary>
public class ObjectDragMoveRelativeEditor : MonoBehaviour
{
    static ObjectDragMoveRelativeEditor instance;
    PointBinder binder;

    internal static void PickPosition(PointBinder binder)
    {
        if (!instance)
        {
            instance = new GameObject(nameof(ObjectDragMoveRelativeEditor)).AddComponent<ObjectDragMoveRelativeEditor>();
            DontDestroyOnLoad(instance.gameObject);
        }
        instance.binder = binder;
    }

    void Update()
    {
        if (binder == null) return;
        if (UserInputUtility.GetDown(KeyCode.Escape) || UserInputUtility.GetDown(1))
        {
            binder = null;
            return;
        }
        if (!VisionMaskGraphic3D.pointerStay || !UserInputUtility.GetDown(0)) return;

        if (Physics.Raycast(PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay, out var hit))
        {
            var picked = binder;
            binder = null;
            picked.point = hit.point + picked.hitPointOffset;
            picked.changeCallback?.Invoke(picked.point);
        }
    }
}
