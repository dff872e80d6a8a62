using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.CommonProperties;

namespace PeldaRel.EditorUI {
    /// <summary>
    /// 表示一个位于时间轴底部的中部的滚动区域
    /// </summary>
    public class TimelineCenter : UGUILayout {

        /// <summary>
        /// 创建父容器之后，将当前组件转为(编辑器UI容器的)“控件”组合时执行 <br/>
        /// 这是因为实例化该组件之后，它将会附带一个<see cref="UGUILayout"/>组件，在完成<see cref="UGUILayout.ParentContainer"/>初始化之前，需要先设置
        /// 其成员布局
        /// </summary>
        /// <returns></returns>
        protected override System.Collections.IEnumerator CreateElements() {
            // The component is created and initialised before the yield; the editor reference is
            // set one frame later, so PeldaRelEditor.Editor.TimelineCenter is null during the
            // first frame.
            Element = Component = CreateBlankInstance<TimelineGUIManager>();
            UpdateGUIOptions();

            Component.Init();
            yield return null;
            PeldaRelEditor.Editor.TimelineCenter = this;

        }

        public TimelineGUIManager Component { get; private set; }
        public TimelineCenter() : base("时间轴UI容器", GetOptions()) {
        }

        /// <summary>
        /// 获取初始布局选项
        /// </summary>
        /// <returns></returns>
        static UGUILayoutOption[] GetOptions() {
            return new[] { UGUILayoutOptions.Padding(10, 12, 28, 15), UGUILayoutOptions.MaskGraphic() };
        }


        /// <summary>
        /// 对创建的片段进行操作
        /// </summary>
        /// <param name="clip"></param>
        public void ShowProperties(ClipRange clip) {
            PeldaRelEditor.Editor.PropertiesDrawer.Provider = CliprangeProperties.GetProperties(clip);
        }

        internal void Scroll(float time) {
            Component.HorizontalScroll(time);
        }
    }

}
