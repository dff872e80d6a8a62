using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QualaDex.Serializable
{
    /// <summary>
    /// Setting assets by type and name. AddFromFolder registers every asset of a type found in a
    /// Resources folder and remembers the folder; a name not registered yet is looked up in the
    /// remembered folders.
    /// </summary>
    public class QualaDexSetting
    {
        readonly List<Object> assets = new List<Object>();
        readonly List<string> folders = new List<string>();

        public void AddFromFolder<T>(string folder) where T : Object
        {
            if (!folders.Contains(folder)) folders.Add(folder);
            foreach (var asset in Resources.LoadAll<T>(folder))
            {
                if (!assets.Contains(asset)) assets.Add(asset);
            }
        }

        /// <summary>
        /// The default asset of type T: the one with the name its [CreateAssetMenu] gives a new
        /// asset of the type, else the first registered, or null.
        /// </summary>
        public T Get<T>() where T : Object
        {
            var menu = (CreateAssetMenuAttribute)System.Attribute.GetCustomAttribute(typeof(T), typeof(CreateAssetMenuAttribute));
            return assets.OfType<T>().FirstOrDefault(a => menu != null && a.name == menu.fileName) ?? assets.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The asset of type T with the name, or null.
        /// </summary>
        public T Get<T>(string name) where T : Object
        {
            var found = assets.OfType<T>().FirstOrDefault(a => a.name == name);
            if (found != null) return found;
            foreach (var folder in folders)
            {
                found = Resources.Load<T>(folder + "/" + name);
                if (found != null)
                {
                    assets.Add(found);
                    return found;
                }
            }
            Debug.LogWarning($"setting '{name}' ({typeof(T).Name}) not found");
            return null;
        }

        /// <summary>
        /// The asset of type T with the first of the names that is found, or null.
        /// </summary>
        public T Get<T>(string[] names) where T : Object
        {
            foreach (var name in names)
            {
                var found = assets.OfType<T>().FirstOrDefault(a => a.name == name);
                if (found != null) return found;
            }
            foreach (var name in names)
            {
                var found = Get<T>(name);
                if (found != null) return found;
            }
            return null;
        }
    }
}
