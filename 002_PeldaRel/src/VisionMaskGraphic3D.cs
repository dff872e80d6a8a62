/*
 * Full-area mask that receives pointer events only when they reach the model view through the UI.
 * The pointer handlers set static flags. Update reads them each frame: while hovering, it enters
 * the canvas editor's scene view, and a press outside the mask clears IsFocused. A click on the
 * mask forwards to the current editor and sets IsFocused.
 */
using UnityEngine;
using UnityEngine.EventSystems;

#nullable enable
/// <summary>
/// 遮罩层, 每当鼠标穿透UI, 落到模型界面就触发
/// </summary>
public class VisionMaskGraphic3D : MonoBehaviour,
    IPointerDownHandler, IEventSystemHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the mask starts and after it is
    /// destroyed.
    /// </summary>
    internal static GameObject? Singleton;

    internal static bool IsFocused { get; private set; } = false;

    public static bool pointerDownIN = false;

    public static bool pointerStay = false;

    private void Start() => Singleton = gameObject;

    private void Update()
    {
        if(pointerStay)
        {
            // This runs every frame while hovering, and only when the current editor's panel name
            // equals that exact string.
            if(PeldaRelEditor.Editor.CurrentEditor?.PropertyPanelName == "画布编辑器")
            {
                PeldaRelEditor.Editor.CanvasEditor.OnEnterSceneView();
            }
        }

        // A left press made while the pointer is not over the mask takes focus away from the scene
        // view.
        if(!pointerStay && Input.GetMouseButtonDown(0))
        {
            IsFocused = false;
        }
    }

    private void OnDestroy() => Singleton = null;

    public void OnPointerDown(PointerEventData eventData) { pointerDownIN = true; }

    public void OnPointerUp(PointerEventData eventData) { pointerDownIN = false; }

    public void OnPointerEnter(PointerEventData eventData) { pointerStay = true; }

    public void OnPointerExit(PointerEventData eventData) { pointerStay = false; }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The click reaches the editor only once it reports ready, but focus is set either way.
        if (PeldaRelEditor.isEditorReady)
        {
            PeldaRelEditor.Editor.CurrentEditor?.OnClickSceneView();
        }
        IsFocused = true;
    }
}
