using System.Collections.Generic;
using UnityEngine;

namespace PeldaRel
{
    /// <summary>
    /// An asset holding named objects, read and written by name through the indexer; the derived
    /// collection decides how names map to objects.
    /// </summary>
    public abstract class assetCollection<T> : ScriptableObject
    {
        [SerializeField]
        protected List<T> objects = new List<T>();

        public T this[string key]
        {
            get => getObjectPrivate(key);
            set => setObject(key, value);
        }

        protected abstract T getObjectPrivate(string key);

        protected abstract void setObject(string key, T value);
    }
}
