/*
 * Base classes for the dynamic properties. Property<T>.Value forwards to the Get and Set
 * delegates: with no Get it reads default(T), and with no Set writes are dropped. The non-generic
 * base carries the type key, label, row height (30 unless overridden) and the change callback used
 * by the drawers.
 */
using ExAsset;
using System;
using UnityEngine;

namespace ExAsset
{
    public abstract class Property<T> : Property
    {
        public Func<T> Get;
        public T Value
        {
            get
            {
                if (Get != null)
                    return Get();
                else
                    return default(T);
            }
            set
            {
                Set?.Invoke(value);
            }
        }
        protected Property()
        {

        }
        public Action<T> Set;
    }

    public abstract class Property : ExIProperty
    {
        public abstract string PropertyType { get; }

        public virtual string[] interestkeywords { get; }
        public string FieldName { get; set; }
        public virtual int Height { get { return 30; } }
        public virtual int Location { get; set; }
        public virtual void Create(RectTransform parent) { }
        public System.Action OnValueChanged { get; set; }
    }
}
