/*
 * Typed layer over BaseElement: subclasses supply a Value, and RefreshData sends it to whatever
 * DrawData callback the owning item has assigned.
 */
using System;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 基础数值设定脚本
    /// </summary>
    public abstract class BaseElement<T> : BaseElement
    {

        /// <summary>
        /// 映射后的数据
        /// </summary>
        public Action<T> DrawData;

        protected abstract T Value { get; set; }

        protected override void RefreshData()
        {
            // With no DrawData assigned, the refresh does nothing, and the base logging body is
            // not called.
            DrawData?.Invoke(Value);
        }
        protected override void ExecuteData()
        {
            base.ExecuteData();
        }
    }
}
