/*
 * Static helpers for canvas layers. They create instances from the factory under the dynamic root
 * and forward replacement to the canvas module. They also list every layer under Root3D and gather
 * all of those layers' graphics, cached once per frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public static class CanvasLayerUtil
{
    /// <summary>
    /// Only logs an error message; it creates nothing.
    /// </summary>
    internal static void ActiveCreator(string hint = "")
    {
        EvravelDebug.LogError("不应该使用此方法创建Canvas. 这是过时的内容");
    }

    private static CanvasLayerFactory factory = new CanvasLayerFactory();
    /// <summary>
    /// The hint is passed to both factory selection and prefab lookup. The returned component
    /// belongs to the new clone under DynamicRoot, not to the prefab.
    /// </summary>
    internal static ICanvasLayer CreateAnInstance(string hint = "")
    {
        var com = factory.GetFactory(hint).GetCanvasLayer(hint);
        var root = PeldaRelEditor.Editor.SceneRoot.DynamicRoot;
        var t = Object.Instantiate(com, root);
        return t;
    }

    internal static void Replace(ICanvasLayer canvasLayer)
    {
        PeldaRelEditor.Editor.CanvasModule.Replace(canvasLayer);
    }

    /// <summary>
    /// GetComponentsInChildren without arguments skips inactive objects, so disabled layers are
    /// left out; a new list is built per call.
    /// </summary>
    internal static List<ICanvasLayer> GetAllCanvasLayer()
    {
        var layers = PeldaRelEditor.Editor.SceneRoot.Root3D.GetComponentsInChildren<ICanvasLayer>();
        var ret = new List<ICanvasLayer>();
        foreach (var layer in layers)
        {
            ret.Add(layer);
        }
        return ret;
    }

    /// <summary>
    /// One shared list instance is returned to every caller. It is rebuilt at most once per frame,
    /// so a second call in the same frame returns it without rescanning.
    /// </summary>
    static List<VisionGraphicBehaviour> graphicCollection;
    static int graphicCollectionUpdateFrame = 0;
    internal static List<VisionGraphicBehaviour> GetGraphics()
    {
        if (graphicCollection == null)
        {
            graphicCollection = new List<VisionGraphicBehaviour>();
        }
        if (graphicCollectionUpdateFrame != Time.frameCount)
        {
            graphicCollectionUpdateFrame = Time.frameCount;

            graphicCollection.Clear();
            foreach (var item in GetAllCanvasLayer())
            {
                graphicCollection.AddRange(item.GetGraphics());
            }
        }

        return graphicCollection;
    }
}
