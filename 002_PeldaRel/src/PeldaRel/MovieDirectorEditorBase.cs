/*
 * Common base for editor modes that also serves as a property provider, with itself as the target.
 * The constructor copies L, R and B into EditorLayout, so subclass overrides are read during base
 * construction, before subclass constructor bodies run. The activation hooks do nothing, and a
 * scene click reports an unhandled-event tip unless overridden.
 */
using CalraRio.Unity;
using Evravel.AnimizRest;
using UnityEngine;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using PeldaRel.UI.EditorUI;

namespace PeldaRel
{
    abstract class MovieDirectorEditorBase : IPropertiesProvider
    {
        /// <summary>
        /// 重写这个属性，确定属性菜单面板是在左边的，还是在右边的.
        /// </summary>
        protected abstract int L { get; }
        protected abstract int R { get; }
        protected abstract int B { get; }

        public string PropertyPanelName { get; set; }
        public MainEditorUILayoutArgs EditorLayout { get; }
        /// <summary>
        /// Recomputed through GetProperties on each read.
        /// </summary>
        public IProperty[] Properties { get => GetProperties(); }
        public object TargetObject { get { return this; } }

        public MovieDirectorEditorBase()
        {
            EditorLayout = new MainEditorUILayoutArgs()
            {
                Left= L,
                Right= R,
                Low= B,
            };
        }

        internal virtual void OnActiveEditor() { }

        internal virtual void OnDeactiveEditor() { }

        public virtual IProperty[] GetProperties()
        {
            return new IProperty[0];
        }

        public virtual void OnClickSceneView()
        {
            EvravelDebug.TipsError("需要处理鼠标点击视窗的事件");
        }

        public void OnActivePropertiesPanel()
        { }

        public void OnDeactivedPropertiesPanel()
        { }
    }
}
