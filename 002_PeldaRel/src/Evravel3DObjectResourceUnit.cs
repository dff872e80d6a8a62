/*
 * Holds static state for the 3D object resource unit: an importer, an IRTE handle, a root
 * transform and a ground plane. RunClear nulls the first three and leaves the plane untouched.
 */
using LitJson;
using QualaDex;
using System;
using UnityEngine;
using Vision;
using Vision.MovieDirector;
using PeldaRel;
using PeldaRel.PathEditor;
using PeldaRel.UI;
using static PeldaRelEditor;
using Object = UnityEngine.Object;
using v3 = UnityEngine.Vector3;

public class Evravel3DObjectResourceUnit : EvravelAssetPanelClip
{
    private static IVisionImportor importor;
    internal static Transform root;

    internal static void RunClear()
    {
        rte = null;
        root = null;
        importor = null;
    }

    internal static void CheckEnv()
    {

    }

    private void LoadGameObjects()
    {

    }

    private void createCallback(GameObject obj)
    {

    }

    private static IRTE rte = null;

    /// <summary>
    /// Horizontal plane through the world origin with an upward normal, so it is the y = 0 surface.
    /// </summary>
    internal static UnityEngine.Plane ground = new UnityEngine.Plane(UnityEngine.Vector3.up, UnityEngine.Vector3.zero);
}
