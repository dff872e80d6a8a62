/*
 * Tags ThreeDSceneLoader subclasses with a SceneSourceType. The first GetLoader call scans the
 * base class's assembly by reflection, then creates and caches one loader instance per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Vision.MovieDirector;
using PeldaRel;


public class SceneLoaderAttribute : Attribute
{
    static Dictionary<SceneSourceType, ThreeDSceneLoader> loaderMaps;

    static bool isinit = false;
    public SceneSourceType type;

    static SceneLoaderAttribute()
    {
        isinit = false;
    }

    private static void RunInit_IfNeeded()
    {
        if (isinit) return;
        isinit = true;
        loaderMaps = new Dictionary<SceneSourceType, ThreeDSceneLoader>();
        Type typeBasic = typeof(ThreeDSceneLoader);
        foreach (var t in Assembly.GetAssembly(typeBasic).GetTypes().Where(t => typeBasic.IsAssignableFrom(t)))
        {
            SceneLoaderAttribute attr = t.GetCustomAttribute<SceneLoaderAttribute>();
            // A type lacking the attribute is skipped. When two classes share a type value, only
            // the first found in GetTypes order is kept.
            if (attr != null && !loaderMaps.ContainsKey(attr.type))
            {
                // Each tagged class needs a public parameterless constructor for this call.
                loaderMaps.Add(attr.type, (ThreeDSceneLoader)Activator.CreateInstance(t));
            }
        }
    }

    internal static ThreeDSceneLoader GetLoader(SceneSourceType type)
    {
        RunInit_IfNeeded();
        if (loaderMaps.ContainsKey(type))
            return loaderMaps[type];
        return null;
    }
}
