using System;
using PeldaRel.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PeldaRel
{
    /// <summary>
    /// The UI pages and the UI prefabs: a component type's prefab is found by ResMgr.Load (its
    /// [Alias(prefabName=...)] or its type name) and instantiated under the given parent.
    /// </summary>
    public static class UIMgr
    {
        /// <summary> The home page while it is shown. </summary>
        public static HomePageUI Homepage { get; internal set; }

        /// <summary> The editor page while it is shown. </summary>
        internal static EditorPageUI EditorPage { get; set; }

        /// <summary>
        /// Starts the global coroutine processor that runs the UI's queued main-thread actions.
        /// Running it again changes nothing.
        /// </summary>
        public static void Init()
        {
            CoroutineProcessor.CreateCoroutineProcessGlobalInstance();
        }

        /// <summary>
        /// Runs the page's construction steps as a coroutine that survives page changes.
        /// </summary>
        internal static void Processing(UIConstructionJob job)
        {
            CoroutineProcessor.Begin(job.ProcessingAsync(), true, job.GroupName);
        }

        public static T Load<T>(RectTransform parent) where T : Component
        {
            return Load(typeof(T), parent) as T;
        }

        /// <summary>
        /// A new instance of the type's prefab under the parent, or null (logged) when there is no
        /// such prefab.
        /// </summary>
        public static Component Load(Type type, RectTransform parent)
        {
            if (!(ResMgr.Load(type) is Component prefab))
            {
                EvravelDebug.LogError($"no UI prefab for {type.Name}");
                return null;
            }
            var instance = Object.Instantiate(prefab.gameObject, parent);
            instance.name = prefab.gameObject.name;
            return instance.GetComponent(type);
        }
    }
}
