/*
 * Builds timeline clip views: Create instantiates the shared clip prefab under a parent, adds the
 * requested TimelineClipUI component and calls ApplySets. ApplySets looks up a named configuration
 * set in a loaded profile and applies it, and a missing set only logs a warning.
 */
using System;
using UnityEngine;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;

namespace PeldaRel
{
    [Alias(prefabName = "TimelineUI/GenericTimelineClip")]
    public class GenericTimelineClipUI : TimelineClipUI
    {
        public static T Create<T>(Transform parent, string setName = "") where T : TimelineClipUI
        {

            var go = UnityEngine.Object.Instantiate(ResMgr.Load<GameObject>("TimelineUI/TimelineClipPrefab"), parent);
            var baseClip = go.AddComponent<T>();
            ApplySets(baseClip, setName);
            return baseClip;
        }

        public static void ApplySets<T>(T com, string setName = "") where T : TimelineClipUI
        {
            var config = ResMgr.Load<GenericTimelineClipConfigProfile>("TimelineUI/TimelinePrefabs");
            if (string.IsNullOrEmpty(setName))
            {
                // An empty name falls back to the component type, so
                // ApplySets<GenericTimelineClipUI>(c) looks for the set "GenericTimelineClipUI".
                setName = typeof(T).Name;
            }
            var set = config[setName];
            if (set)
            {
                com.SetConfig(set);
            }
            else
            {
                EvravelDebug.LogWarning("无法找到类型为'" + setName + "'的加载器 (加载时间轴片段预设)");
            }
        }
    }
}
