/*
 * Rebuilds a 2D canvas layer, with its images and texts, from a CanvasLayerProfile. handle rejects
 * a profile it has already taken and starts a coroutine. The coroutine creates a blank canvas
 * configured from the profile, rebuilds each image and then each text under the canvas found by
 * that item's CanvasGUID, and finally reorders the children by their stored sibling index. The
 * steps wait for end of frame between items, which spreads the work over many frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vision.MovieDirector;

/// <summary>
/// 2d画布文件处理(3d)
/// </summary>
public class VisionFileCreationCanvasLayer : VisionFileCreation<CanvasLayerProfile>
{
    public PeldaRel.CanvasEditorModule CanvasLayerEditor
    {
        get
        {
            return PeldaRelEditor.Editor.CanvasModule.CanvasEditor;
        }
    }
    private List<CanvasLayerProfile> canvasFiles = new List<CanvasLayerProfile>();
    public VisionFileCreationCanvasLayer()
    {
    }
    /// <summary>
    /// 处理还原
    /// </summary>
    /// <param name="file"></param>
    protected override void handle(CanvasLayerProfile file)
    {
        // Passing the same profile a second time logs an error and does not restore it again.
        if (canvasFiles.Contains(file))
        {
            EvravelDebug.LogError("error , file already mark as loaded.");
            return;
        }
        else
        {
            // The profile is recorded before the coroutine starts, so a repeat call while the
            // restore is still running is also rejected.
            canvasFiles.Add(file);
            CoroutineProcessor.Begin(RestoreCanvasItems(file));
        }

    }
    // RestoreCanvasItems
    /// <summary>
    /// canvas文件数据还原
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    IEnumerator RestoreCanvasItems(CanvasLayerProfile file)
    {
        EvravelDebug.Tips("<color=green>Begin Handle " + file.ComponentName + " </color>");
        yield return new WaitForEndOfFrame();

        // Yielding a nested IEnumerator runs it to completion first, so images and texts are
        // looked up only after CreateCanvasLayer has run.
        yield return CreateCanvasLayer(file);

        yield return RestoreCanvasImages(file);

        yield return RestoreCanvasTexts(file);
        yield return SortItemsIndex(file);
        EvravelDebug.Tips("<color=green>End Handle " + file.ComponentName + " </color>");
    }
    /// <summary>
    /// 子物体shader排序
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    IEnumerator SortItemsIndex(CanvasLayerProfile file)
    {
        yield return new WaitForEndOfFrame();
        // The canvas is found by the profile's guid; when none matches, sorting is skipped.
        CanvasLayerEditor.Find(file.guid)?.SortChildByDataSlibingIndex();
    }



    /// <summary>
    /// 恢复 canvascanvas -> text
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    IEnumerator RestoreCanvasTexts(CanvasLayerProfile file)
    {
        var arr = file.texts;
        // yield break ends only this step when the profile has no texts; the outer coroutine still
        // moves on to sorting.
        if (arr == null)
        {
            EvravelDebug.LogWarning("This canvas dosent contains texts");
            yield break;
        }
        var length = arr.Length;
        for (int i = 0; i < length; i++)
        {
            var dat = arr[i];
            // One frame is awaited per text, so n texts take at least n frames.
            yield return new WaitForEndOfFrame();
            VisionTextBehaviour txt = GraphicSystemManager.CreateText();
            var parent = CanvasLayerEditor.Find(dat.CanvasGUID);
            if (parent)
            {
                // Local position, rotation and scale are reset after parenting to the container,
                // before SetText and SetParent receive the stored data.
                txt.transform.SetParent(parent.TargetContainer);
                txt.transform.localPosition = Vector3.zero;
                txt.transform.localEulerAngles = Vector3.zero;
                txt.transform.localScale = Vector3.one;


                yield return new WaitForEndOfFrame();
                txt.SetText(dat);
                txt.SetParent(parent);

            }
            else
            {
                // Without a matching canvas the text still gets its data but keeps wherever
                // CreateText put it, and an error names the missing guid.
                txt.SetText(dat);
                Debug.LogError("Canvas NOT FOUNDED " + dat.CanvasGUID);
            }



        }
    }
    /// <summary>
    /// 恢复 canvas -> images
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    IEnumerator RestoreCanvasImages(CanvasLayerProfile file)
    {
        var arr = file.images;
        if (arr == null)
        {
            EvravelDebug.LogWarning("This canvas dosent contains imgs");
            yield break;
        }
        var length = arr.Length;
        for (int i = 0; i < length; i++)
        {
            var dat = arr[i];
            yield return new WaitForEndOfFrame();
            VisionImageBehaviour img = GraphicSystemManager.CreateImage();
            var parent = CanvasLayerEditor.Find(dat.CanvasGUID);
            // Follows the same path as texts: the image is parented and reset, one more frame
            // passes, and then SetData and SetParent are called. A missing canvas only logs an
            // error.
            if (parent)
            {
                img.transform.SetParent(parent.TargetContainer);
                img.transform.localPosition = Vector3.zero;
                img.transform.localEulerAngles = Vector3.zero;
                img.transform.localScale = Vector3.one;


                yield return new WaitForEndOfFrame();
                img.SetData(dat);
                img.SetParent(parent);
            }
            else
            {
                img.SetData(dat);
                Debug.LogError("Canvas NOT FOUNDED " + dat.CanvasGUID);
            }



        }
    }

    /// <summary>
    /// 复制canvas文件设置到新canvas实例
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    IEnumerator CreateCanvasLayer(CanvasLayerProfile file)
    {
        yield return new WaitForEndOfFrame();
        // The new canvas receives the profile's settings through RestoreConfig before
        // OnCanvasCreateFinished is called on it.
        var layer = PeldaRelEditor.Editor.CanvasModule.CreateBlankCanvas().Source;
        layer.RestoreConfig(file);
        layer.OnCanvasCreateFinished();
    }

}
