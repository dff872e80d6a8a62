/*
 * Handles new-window requests by returning a hidden browser: 100x100 and scaled to zero. When that
 * browser's navigation state first reports a non-empty URL, it logs the URL and opens http or
 * https links in the system's default handler. It then destroys the browser object.
 */
using System;

using UnityEngine;

using ZenFulcrum.EmbeddedBrowser;

public class InvisibleBrowser : INewWindowHandler
{
    public Browser CreateBrowser(Browser parent)
    {
        GameObject  _browserObj = new GameObject("[JumpTo System WebBrowser]");
        var browser = _browserObj.AddComponent<Browser>();
        browser.Resize(100, 100);
        browser.transform.localScale = Vector3.zero;
        // Action handlers.
        browser.onNavStateChange += () =>
        {
            string url = browser.Url;
            if (!string.IsNullOrEmpty(url))
            {
                EvravelDebug.Tips("sysNav:" + url);
                Uri uri;
                // Other schemes and relative URLs are not opened, but the browser is still
                // destroyed below.
                if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    System.Diagnostics.Process.Start(uri.AbsoluteUri);
                }
                UnityEngine.Object.Destroy(_browserObj);
            }
        };

        return browser;
    }
}
