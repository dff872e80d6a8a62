namespace PeldaRel.UI.Common
{
    /// <summary>
    /// Called with the embedded browser once its page has loaded.
    /// </summary>
    public delegate void BrowserLoadedCallback(ZenFulcrum.EmbeddedBrowser.Browser browser);
}
