/*
 * Keeps process-wide static registries in one dictionary. Most keys are a type's simple name and
 * hold a single instance that Get creates on request. One reserved key holds a list of Unity
 * objects, which the GetEditorInstance lookups search in insertion order.
 * ClearVisionEditorInstance empties both kinds of entry at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisionInstanceManager
{
    public class EditorInstance
    {
        /// <summary>
        /// Values are either the shared object list under VISION_RUNTIME_INSTANCE or instances
        /// stored by Get, so each read casts to the type it expects.
        /// </summary>
        static Dictionary<String, object> singleinstances = new Dictionary<string, object>();
        const String VISION_RUNTIME_INSTANCE = "_vision_runtime_instances";
        public static UnityEngine.Object GetEditorInstance(String name)
        {
            var obj = GetEditorInstance((obj) => obj.name == name);
            return obj;
        }

        public static T GetEditorInstance<T>()where T:UnityEngine.Object
        {
            var o = GetEditorInstance((o) => o is T);
            return o as T;
        }
        public static UnityEngine.Object GetEditorInstance(Predicate<UnityEngine.Object> predicate)
        {
            var list = GetCollections();
            if (list == null)
                return null;
            // Find returns the earliest added object that matches, or null when none does.
            return list.Find(predicate);
          
        }


        internal static void RemoveEditorInstance(SubtitlePlayer instance)
        {
            // Unlike AddEditorInstance, this does not create the list, so a removal before
            // anything was added simply returns.
            if (!singleinstances.ContainsKey(VISION_RUNTIME_INSTANCE))
                return;
            ((List<UnityEngine.Object>)singleinstances[VISION_RUNTIME_INSTANCE]).Remove(instance);
        }

        public static void AddEditorInstance(UnityEngine.Object instance)
        {
            var list = GetCollections();
            if (!list.Contains(instance))
            {
                list.Add(instance);
            }
            else 
            {
                Debug.Log($"{instance?.name} already exit [singleton]");
            }
        }

        static List<UnityEngine.Object> GetCollections()
        {
            if (!singleinstances.ContainsKey(VISION_RUNTIME_INSTANCE))
            {
                singleinstances.Add(VISION_RUNTIME_INSTANCE, new List<UnityEngine.Object>());
            }
            return (List<UnityEngine.Object>)singleinstances[VISION_RUNTIME_INSTANCE];
        }

        public static T Get<T>(bool createnew = false) where T : class
        {
            Type t = typeof(T);
            String typename = t.Name;
            // The key is Type.Name, without the namespace. When createnew is false, a missing
            // entry yields null instead of a new instance.
            if (!singleinstances.ContainsKey(typename))
            {
                if (createnew)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on T and
                    // throws if there is none.
                    singleinstances.Add(typename, CreateInstance(t));
                }
                else 
                {
                    return null;
                }
            }
            // The as cast yields null when the stored value is not a T.
            return singleinstances[typename] as T;
        }

      
        public static void ClearVisionEditorInstance()
        {
            // This also drops the runtime object list, and GetCollections recreates it empty on
            // its next call.
            singleinstances.Clear();
            System.GC.Collect();

        }

        private static object CreateInstance(Type t)
        {
            return Activator.CreateInstance(t);
        }
    }
}
