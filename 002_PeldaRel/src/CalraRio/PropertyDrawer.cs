/*
 * Base UI components that hold one ExIProperty and show it through a Text field. The untyped
 * SetProperty stores the value and then calls a hook. The generic subclass uses that hook to send
 * values of type T on to its typed SetProperty and onSetProperty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalraRio
{
    /// <summary>
    /// Exasset 属性的绘制器
    /// </summary>
    public abstract class PropertyDrawer : MonoBehaviour
    {
        /// <summary>
        /// Yields null when the stored property is not an ExAsset.Property.
        /// </summary>
        public ExAsset.Property Property { get { return property as ExAsset.Property; } }

        /// <summary>
        /// 将<see cref="property"/> 的字段更新至画面内的值
        /// </summary>
        public virtual void Refresh()
        {
        }

        [SerializeField]
        protected Text FieldText = null;
        protected ExIProperty property = null;

        /// <summary>
        /// 设置为操作的属性
        /// </summary>
        /// <param name="property"></param>
        public void SetProperty(ExIProperty property)
        {
            this.property = property;
            onSetPropertyDrawer();
        }

        /// <summary>
        /// 当设置好属性后
        /// </summary>
        protected virtual void onSetPropertyDrawer() { }

        /// <summary>
        /// 被绘制的属性已发生改变，并且所监视的属性已经被更新了
        /// </summary>
        public virtual void MarkAsDirty() { }
    }
    public abstract class PropertyDrawer<T> : PropertyDrawer where T : class, ExIProperty
    {
        protected T reference
        {
            get
            {
                return property as T;
            }
            set { property = value; }
        }

        /// <summary>
        /// Typed entry point: it stores the value without going through onSetPropertyDrawer, then
        /// runs the typed hook.
        /// </summary>
        public virtual void SetProperty(T property)
        {
            reference = property;
            onSetProperty();
        }

        protected virtual void onSetProperty() { }
        protected override void onSetPropertyDrawer()
        {
            // A property of another type fails the cast, so onSetProperty is not called for it.
            if (reference != null)
                SetProperty(reference);
        }
    }
}
