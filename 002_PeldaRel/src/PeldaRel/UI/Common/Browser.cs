/*
 * Hosts an embedded browser view as a fixed-size layout. Browser wraps one BrowserEwb child with
 * zero padding and, once its elements exist, forces its own size to the one given at construction.
 * BrowserEwb builds the BrowserUI component, gives it a background Image and a rounded material
 * sized to its laid-out rect, then initialises the browser.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using static UnityGUIFramework.Core.UGUILayoutOptions;

namespace PeldaRel.UI.Common
{
    public class Browser : UGUILayout
    {
        public readonly BrowserEwb browser;

        public Browser(Vector2Int size, string title = "")
        {
            browser = new BrowserEwb("BwComponent", new UGUILayoutOption[]
            {
                Padding(0, 0, 0, 0)
            });

            AddElements(browser);

            windowSize = size;
            name = this.title = title;
        }
        public void Close()
        {
            // Goes through the child's component, which exists only after
            // BrowserEwb.CreateElements has run.
            browser.Browser.Close();
        }

        Vector2Int windowSize;
        string title;

        public bool BorderLess;

        protected override IEnumerator CreateElements()
        {
            yield return base.CreateElements();

            // Applied after the base pass so the stored size overrides whatever the children's
            // layout produced.
            Size(windowSize.x, windowSize.y).Apply(this);
        }
    }

    public class BrowserEwb : UGUILayout
    {
        BrowserUI Com;
        public BrowserUI Browser => Com;

        public BrowserEwb(string name, params UGUILayoutOption[] opts) : base(name, opts)
        {
        }

        protected override IEnumerator CreateElements()
        {
            Element = Com = CreateBlankInstance<BrowserUI>();
            Element.name = name;
            Com.Component = this;
            UpdateGUIOptions();

            var bg = Com.gameObject.AddComponent<UnityEngine.UI.Image>();

            bg.color = ResMgr.GenericColors["浏览器背景色"];
            // Read after UpdateGUIOptions so the radius-6 corner material matches the applied size
            // rather than the blank instance's size.
            var rt = Element.Rect.rect;
            var material = ResMgr.CreateRoundedUIMaterial(6, rt.width, rt.height);

            Com.InitBrowser();

            Com.MainGraphic.material = bg.material = material;

            yield return new WaitForEndOfFrame();
        }

    }
}
