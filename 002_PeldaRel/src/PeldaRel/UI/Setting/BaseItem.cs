/*
 * Defines the base for setting rows that each edit one property. BaseItem holds the Type string
 * and the SetData entry point. It also has empty InitListener and RefreshData hooks that
 * subclasses override, and an isUIReady flag that BeforeDisplay sets and AfterDisplay clears.
 * BaseItemAuto routes Type through GetContentType. BaseItem<T> casts the incoming property to T,
 * falls back to T's class name for Type, and runs onSetProperty inside an exception handler.
 */
using System;
using UnityGUIFramework.Core;
using UnityEngine;
using PeldaRel.Properties.Core;

namespace PeldaRel.UI.Setting
{
    public abstract class BaseItemAuto : BaseItem
    {
        protected string m_ContentType;
        public abstract string GetContentType();

        public override string Type
        {
            get
            {
                return GetContentType();
            }
            set
            {
                m_ContentType = value;
            }
        }
    }

    public abstract class BaseItem<T> : BaseItemAuto where T : class,IProperty
    {
        public T Property { get; private set; }

        public override string GetContentType()
        {
            // An explicitly set Type wins. When none was set, or it is empty, T's class name is
            // cached in its place, so BaseItem<TextInfoProperty> reports "TextInfoProperty".
            if(string.IsNullOrEmpty(m_ContentType))
            {
                m_ContentType = typeof(T).Name;
            }
            return m_ContentType;
        }

        public override void SetData(IProperty property)
        {
            this.Property = property as T;
            // A wrong property type is only logged. onSetProperty still runs with Property null,
            // and anything it throws goes to Program.HandleException rather than to the caller.
            if (this.Property == null)
            {
                EvravelDebug.LogError($"{property?.GetType()?.Name} 不是 {typeof(T).Name} , 不能作用属性");
            }
            try
            {
                onSetProperty();
            }
            catch (Exception e)
            {
                Program.HandleException(e);
            }
        }
        protected virtual void onSetProperty() { }
    }

    public class BaseItem : UIElement
    {
        public UIElement pnl;
        protected bool isUIReady;
        protected override void Start()
        {
            InitListener();
        }
        public virtual string Type { get; set; }

        /// <summary>
        /// 按钮被点击之后，根据property添加设置项目
        /// </summary>
        public virtual void SetData(IProperty property)
        {
            // Throws on a null property. BaseItem<T> replaces this method without calling it.
            Type = property.PropertyType;
        }
        protected virtual void InitListener() { }
        protected virtual void RefreshData() { }
        //刷新一个Item的显示
        public void DoLayout() { }
        public virtual void BeforeDisplay()
        {
            EvravelDebug.TipsWarning("BeforeDisplay");
            isUIReady = true;
        }
        public virtual void AfterDisplay()
        {
            EvravelDebug.TipsWarning("AfterDisplay");
            isUIReady = false;
        }
    }
}
