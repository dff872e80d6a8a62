/*
 * Root of the setting elements: it declares RefreshData and ExecuteData hooks whose default bodies
 * only print a console message, for subclasses to replace.
 */
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 基础数值设定脚本
    /// </summary>
    public abstract class BaseElement : UIElement
    {
        protected virtual void RefreshData()
        {
            MonoBehaviour.print("刷新数据");
        }
        protected virtual void ExecuteData()
        {
            MonoBehaviour.print("执行数据");
        }
    }
}
