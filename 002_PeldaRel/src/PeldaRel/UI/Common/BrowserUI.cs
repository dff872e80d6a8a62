/*
 * Embeds a web browser inside a UI element and relays its load events. InitBrowser builds a child
 * "BrowserView" object that fills this element's rect. It adds a RawImage to display the page, the
 * browser component, and a pointer adapter that takes mouse input only. It then hooks page loads
 * to onLoad, through Browser_onLoad under Program.SafeRun, and the loaded state to BrowserLoaded.
 * InitBrowser must run before GoTo, which hands URLs to the browser; Open and Close only toggle
 * this GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Common
{
    [AddComponentMenu("_hide_/浏览器组件")]
    public class BrowserUI : UIElement
    {
        public BrowserLoadedCallback BrowserLoaded;
        public Action<JSONNode> onLoad;
        RawImage ewbUI;
        ZenFulcrum.EmbeddedBrowser.Browser browserComponent;
        PointerUIGUI browserPointer;
        public RawImage MainGraphic => ewbUI;
        public ZenFulcrum.EmbeddedBrowser.Browser Browser => browserComponent;
        public BrowserEwb Component { get; internal set; }
        public void InitBrowser()
        {
            var browserView = new GameObject("BrowserView");
            browserView.transform.SetParent(transform);
            var rect = browserView.RawComponent<RectTransform>();
            rect.SetAsDefaultValue();
            // Anchors spanning 0 to 1 with zero offsets stretch the view over the parent rect
            // exactly, so the page resizes along with the element.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.pivot = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            ewbUI = rect.gameObject.AddComponent<RawImage>();
            browserComponent = browserView.AddComponent<ZenFulcrum.EmbeddedBrowser.Browser>();
            browserPointer = browserView.AddComponent<PointerUIGUI>();
            ewbUI.raycastTarget = ewbUI.maskable = true;
            ewbUI.color = Color.white;
            browserComponent.baseColor = Color.white;
            // Windows that a page tries to open are handed to an InvisibleBrowser handler instead
            // of appearing on screen.
            browserComponent.SetNewWindowHandler(ZenFulcrum.EmbeddedBrowser.Browser.NewWindowAction.NewBrowser, new InvisibleBrowser());
            browserPointer.enableMouseInput = true;
            browserPointer.enableTouchInput = false;
            browserPointer.enableVRInput = false;
            browserPointer.enableFPSInput = false;
            // With automaticResize on, the page size follows the RawImage's rect.
            browserPointer.automaticResize = true;
            // Both hooks need browserComponent, so they come only after it has been added above.
            Browser.onLoad += Browser_onLoad;
            Browser.WhenLoaded(browserLoaded);
        }
        void Browser_onLoad(JSONNode obj)
        {
            // SafeRun is reached only when a listener is attached, and it receives the handler
            // together with an error message for a failed response.
            if (onLoad != null)
            {
                Program.SafeRun(onLoad, obj, "浏览器内容加载响应失败");
            }
        }

        void browserLoaded()
        {
            BrowserLoaded?.Invoke(browserComponent);
        }
        public void Close()
        {
            gameObject.SetActive(false);
        }
        public void Open()
        {
            gameObject.SetActive(true);
        }
        public void GoTo(String url)
        {
            browserComponent.LoadURL(url, true);
        }
    }
}
