using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;
using PeldaRel.Common;

/// <summary>
/// Creates and deletes the image and text items of the 2D canvas layers, and resolves an image's
/// texture from its ImageID, which is the MD5 of the image file in the scene's asset database.
/// </summary>
public static class GraphicSystemManager
{
    /// <summary> Text item prefab: a VisionTextBehaviourTMPro with its TextMeshProUGUI child </summary>
    const string textPrefab = "Data/CanvasText";

    /// <summary>
    /// Image data for an image file; an empty imageId is replaced by the file's MD5.
    /// </summary>
    public static VisionImageData CreateFrom(string file, string imageId)
    {
        var texture = LoadTexture(file);
        return new VisionImageData
        {
            ImageID = string.IsNullOrEmpty(imageId) ? AssetDatabase.CurrentScene.CheckMD5ForFile(file) : imageId,
            OriginSize = texture ? new Vector2(texture.width, texture.height) : Vector2.zero,
        };
    }

    /// <summary>
    /// The texture of an image, null when its file is not found.
    /// </summary>
    public static Texture Get(VisionImageData data)
    {
        return LoadTexture(AssetDatabase.CurrentScene.CheckFileNameForMd5(data.ImageID));
    }

    private static Texture2D LoadTexture(string file)
    {
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            return null;
        }
        var texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(file));
        return texture;
    }

    /// <summary>
    /// A new image item: the item object, and a RawImage child filling it that shows the texture.
    /// </summary>
    public static VisionImageBehaviour CreateImage()
    {
        var go = new GameObject("image", typeof(RectTransform));
        var display = new GameObject("display", typeof(RectTransform));
        display.transform.SetParent(go.transform, false);
        var rt = display.transform as RectTransform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = rt.offsetMax = Vector2.zero;
        var image = go.AddComponent<VisionImageBehaviour>();
        image.imgDisplayer = display.AddComponent<RawImage>();
        return image;
    }

    /// <summary>
    /// A new image item placed under the container of the active canvas layer.
    /// </summary>
    public static VisionImageBehaviour CreateImageToActiveCanvas()
    {
        var image = CreateImage();
        image.transform.SetParent(PeldaRelEditor.Editor.CanvasEditor.ActiveCanvas.TargetContainer);
        image.transform.localPosition = Vector3.zero;
        image.transform.localEulerAngles = Vector3.zero;
        image.transform.localScale = Vector3.one;
        return image;
    }

    /// <summary>
    /// A new text item from the text prefab.
    /// </summary>
    public static VisionTextBehaviour CreateText()
    {
        var go = Object.Instantiate(ResMgr.Load<GameObject>(textPrefab));
        return go.GetComponent<VisionTextBehaviour>();
    }

    /// <summary>
    /// Deletes an item through the canvas editor, as an undoable record.
    /// </summary>
    public static void Delete(VisionGraphicBehaviour target)
    {
        PeldaRelEditor.Editor.CanvasEditor.Delete(target);
    }
}
