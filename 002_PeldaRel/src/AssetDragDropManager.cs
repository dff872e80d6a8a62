/*
 * Runs a drag-and-drop import and draws the dragged icon. BeginDragDropTest starts a coroutine
 * that shows the cursor graphic while input 0 is held. When the input is released it hides the
 * graphic, and it imports the asset only if the pointer is over the 3D view mask. DragDropDisplay
 * is a UI element that follows the mouse and fits its texture into a 48 to 96 unit box.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;
using PeldaRel.AssetLoaders;
using PeldaRel.UI;
using static Evravel.AnimizRest.AnimizAssetInfo;
using TMPro;
using Evravel.AnimizRest;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

public class AssetDragDropManager
{
    public static void BeginDragDropTest(AnimizAssetInfo asset, string preservefile = "")
    {
        CoroutineProcessor.Begin(doDragDropTestAsync(asset, preservefile), "drop item test");
    }
    private static IEnumerator doDragDropTestAsync(AnimizAssetInfo asset, string preservefile = "")
    {
        string iconName = "DragDropItem";
        GlobalCanvas.CursorGraphic.SetActive(iconName);
        // The do-while always waits at least one frame, even if the button is already up.
        do
        {
            yield return new WaitForEndOfFrame();
        } while (UserInputUtility.Get(0));
        GlobalCanvas.CursorGraphic.SetDeActive(iconName);
        if (VisionMaskGraphic3D.pointerStay)
        {
            EvravelDebug.Tips("投射, 开始 .");
            // preservefile is passed through unchanged to Editor.Import.
            Editor.Import(asset, preservefile, true);
        }
    }
}
public class DragDropDisplay : RectMonoBehaviour
{
    [SerializeField] RawImage graphic;
    Canvas canvas;
    Camera renderCamera;
    RectTransform canvasRect;
    /// <summary>
    /// The display starts hidden; SetVisible turns it on.
    /// </summary>
    protected override void Start()
    {
        canvas = GetComponentInParent<Canvas>();
        renderCamera = GetComponentInParent<Camera>();
        canvasRect = canvas.transform as RectTransform;

        gameObject.SetActive(false);
    }


    void Update()
    {
        // Mouse position is in screen pixels and is scaled by Player.ScreenPixelScale into
        // anchored units.
        Rect.anchoredPosition = Input.mousePosition * Player.ScreenPixelScale;
    }

    internal void SetVisible(bool v)
    {
        gameObject.SetActive(v);
    }

    internal bool CheckIsVisible()
    {
        return gameObject.activeInHierarchy;
    }


    /// <summary>
    /// Each side is clamped to 48..96 and the smaller ratio scales both, keeping the aspect. For
    /// example, 200x100 becomes 96x48 and 32x32 becomes 48x48. A 200x20 image gives 96x9.6, so one
    /// side can fall below 48.
    /// </summary>
    internal void SetTexture(Texture texture)
    {
        graphic.texture = texture;
        graphic.SetNativeSize();
        var size = graphic.rectTransform.sizeDelta;


        // A zero side would divide by zero in the ratio below.
        if (size.x == 0 || size.y == 0) return;//special Texture ,no icon material
        var w = Mathf.Clamp(size.x, 48, 96);
        var h = Mathf.Clamp(size.y, 48, 96);

        float scaleRate = Mathf.Min(w / size.x, h / size.y);

        size = new Vector2(size.x * scaleRate, size.y * scaleRate);

        graphic.rectTransform.sizeDelta = size;
    }


}
