using System;
using System.Collections.Generic;
using System.Reflection;
using QualaDex.Serializable;
using UnityEngine;
using UnityGUIFramework.Essential;
using Object = UnityEngine.Object;

namespace PeldaRel
{
    /// <summary>
    /// The program's resources. A path is looked up in Resources as given, then under each
    /// built-in folder in the order added. A component type is taken from the loaded prefab.
    /// The named sub-loaders look in their own Resources folder first.
    /// </summary>
    public static class ResMgr
    {
        /// <summary>
        /// A loader of assets by path.
        /// </summary>
        public abstract class ResourceLoader : IResLoader
        {
            public abstract T Load<T>(string path) where T : Object;

            public virtual bool Load<T>(string path, out T res) where T : Object
            {
                res = Load<T>(path);
                return res != null;
            }
        }

        /// <summary>
        /// Loads by name from one folder, then through ResMgr.Load.
        /// </summary>
        public class FolderLoader : ResourceLoader
        {
            public string Folder { get; }

            public FolderLoader(string folder)
            {
                Folder = folder;
            }

            public override T Load<T>(string name)
            {
                return LoadFrom<T>(Folder + "/" + name) ?? ResMgr.Load<T>(name);
            }
        }

        static readonly List<string> buildinFolders = new List<string>();
        static bool inited;

        public static FolderLoader Data { get; } = new FolderLoader("Data");
        public static FolderLoader Settings { get; } = new FolderLoader("Settings");
        public static FolderLoader GlobalUI { get; } = new FolderLoader("GlobalUI");
        public static FolderLoader Builtin { get; } = new FolderLoader("Builtin");
        public static FolderLoader HierarchyUI { get; } = new FolderLoader("HierarchyUI");
        public static FolderLoader TimelineUI { get; } = new FolderLoader("TimelineUI");

        /// <summary> The colours shared by the whole UI (Settings/GenericColors). </summary>
        public static ColorProfile GenericColors { get; private set; }

        /// <summary> The colours of the timeline (Settings/TimelineColors). </summary>
        public static ColorProfile TimelineColors { get; private set; }

        /// <summary> The default text font (Fonts/DefaultFont). </summary>
        public static TMPro.TMP_FontAsset DefaultFont { get; private set; }

        /// <summary> The default uGUI font (Fonts/DefaultFontUnity). </summary>
        public static Font DefaultFontUnity { get; private set; }

        /// <summary> Foreground colours of a button on a light background. </summary>
        public static ButtonColorBlock GenericButton { get; private set; } = ButtonColorBlock.Default;

        /// <summary> Foreground colours of a button on a dark background. </summary>
        public static ButtonColorBlock GenericButtonDark { get; private set; } = ButtonColorBlock.Default;

        /// <summary>
        /// Loads the shared colours, fonts and button colours. Running it again changes nothing.
        /// </summary>
        public static void Init()
        {
            if (inited) return;
            inited = true;
            GenericColors = Settings.Load<ColorProfile>("GenericColors");
            TimelineColors = Settings.Load<ColorProfile>("TimelineColors");
            DefaultFont = Load<TMPro.TMP_FontAsset>("Fonts/DefaultFont");
            DefaultFontUnity = Load<Font>("Fonts/DefaultFontUnity");
            var buttons = Settings.Load<ColorProfile>("GenericButtonColors");
            if (buttons != null)
            {
                GenericButton = ToBlock(buttons, "");
                GenericButtonDark = ToBlock(buttons, "Dark");
            }
            var holder = new GameObject(nameof(ResourceMgr));
            Object.DontDestroyOnLoad(holder);
            holder.AddComponent<ResourceMgr>();
        }

        static ButtonColorBlock ToBlock(ColorProfile colors, string suffix) => new ButtonColorBlock
        {
            Normal = colors["Normal" + suffix],
            Hovered = colors["Hovered" + suffix],
            Actived = colors["Actived" + suffix],
            Deactived = colors["Deactived" + suffix],
        };

        /// <summary>
        /// Adds a Resources folder that Load searches after the path as given.
        /// </summary>
        public static void AddBuildinFolder(string folder)
        {
            if (!buildinFolders.Contains(folder)) buildinFolders.Add(folder);
        }

        public static T Load<T>(string path) where T : Object
        {
            var res = LoadFrom<T>(path);
            if (res != null) return res;
            foreach (var folder in buildinFolders)
            {
                res = LoadFrom<T>(folder + "/" + path);
                if (res != null) return res;
            }
            return null;
        }

        /// <summary>
        /// The prefab of a component type: the path of its [Alias(prefabName=...)], else its
        /// type name.
        /// </summary>
        public static T Load<T>() where T : Object
        {
            return Load(typeof(T)) as T;
        }

        public static Object Load(Type type)
        {
            var alias = type.GetCustomAttribute<AliasAttribute>(false);
            var path = string.IsNullOrEmpty(alias?.prefabName) ? type.Name : alias.prefabName;
            var res = Load<Object>(path);
            if (res is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return res;
        }

        static T LoadFrom<T>(string path) where T : Object
        {
            if (typeof(Component).IsAssignableFrom(typeof(T)))
            {
                var go = Resources.Load<GameObject>(path);
                return go == null ? null : go.GetComponent(typeof(T)) as T;
            }
            return Resources.Load<T>(path);
        }

        /// <summary>
        /// A material of the rounded-corner UI shader (Profile/Shaders/UIRoundedCorner) for a
        /// rectangle of width by height with corners of the radius.
        /// </summary>
        public static Material CreateRoundedUIMaterial(float radius, float width, float height)
        {
            var material = new Material(Load<Shader>("UIRoundedCorner"));
            material.SetVector("_WidthHeightRadius", new Vector4(width, height, radius, 0));
            return material;
        }

        public static void UpdateRoundedUIProperties(Material material, float radius, Rect rect)
        {
            material.SetVector("_WidthHeightRadius", new Vector4(rect.width, rect.height, radius, 0));
        }
    }
}
