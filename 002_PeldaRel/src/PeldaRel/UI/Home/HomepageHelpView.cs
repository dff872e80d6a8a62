/*
 * Shows a help page in an embedded browser that fills the view. The layout's own element is
 * created one frame after checking starts. Open starts a coroutine that waits for the browser
 * component to exist before navigating to the help page.
 */
using System.Collections;
using PeldaRel.UI.Common;
using UnityEngine;
using UnityGUIFramework.Core;
using static UnityGUIFramework.Core.UGUILayoutOptions;

namespace PeldaRel.UI.Home
{
    class HomepageHelpView : UGUILayout
    {
        private BrowserEwb browserEwb;

        public HomepageHelpView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            browserEwb = new BrowserEwb("帮助页面", Padding(0));
            AddElements(browserEwb);
        }

        protected override IEnumerator checkMe() // 开放收起接口方法
        {
            // Skipping the current frame delays element creation by one frame. If an element
            // already exists, nothing is created.
            yield return null; // 由于需求需要等待当前帧再开始创建
            if (Element == null)
            {
                Element = CreateBlankInstance<UILayout>(); // 创建UI GameObject
                UpdateGUIOptions(); // 更新UI元素客观尺寸
            }
        }

        public void Open()
        {
            // 当浏览器异步加载结束之后再执行跳转
            CoroutineProcessor.Begin(WaitCreateBrowserEwbFinish(), "等待创建浏览器组件完成");
        }
        
        private IEnumerator WaitCreateBrowserEwbFinish()
        {
            yield return null;
            // The browser component is created asynchronously, so this checks again at the end of
            // every frame until the component exists.
            while (!browserEwb?.Browser)
            {
                yield return new WaitForEndOfFrame();
            }
            browserEwb.Browser.GoTo("https://files.example/help/help.html");
        }
    }
}
