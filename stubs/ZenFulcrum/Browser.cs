// Stand-in for the ZenFulcrum Embedded Browser (ZenFulcrum.EmbeddedBrowser): Browser, PointerUIGUI,
// JSONNode and the new-window handler. It is a plain stand-in: it loads no page, so no page ever
// finishes loading, no page script calls a registered function, and nobody can sign in through it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public delegate void JSFunction(JSONNode args);

    public interface INewWindowHandler
    {
        Browser CreateBrowser(Browser parent);
    }

    public class Browser : MonoBehaviour
    {
        public enum NewWindowAction { Ignore = 1, Redirect, NewBrowser, NewWindow }

        readonly Dictionary<string, JSFunction> registeredFunctions = new Dictionary<string, JSFunction>();
        readonly List<Action> onLoaded = new List<Action>();

        public Color32 baseColor = new Color32(0, 0, 0, 0);
        public NewWindowAction newWindowAction { get; private set; } = NewWindowAction.Redirect;
        public INewWindowHandler newWindowHandler { get; private set; }
        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>The address last asked for; nothing is fetched from it.</summary>
        public string Url { get; private set; } = "";

        /// <summary>Raised when a page has loaded: never, as no page loads.</summary>
        public event Action<JSONNode> onLoad = delegate { };

        /// <summary>Raised when the page's address or loading state changes: never, as no page loads.</summary>
        public event Action onNavStateChange = delegate { };

        public void LoadURL(string url, bool force)
        {
            Url = url ?? "";
        }

        public void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetNewWindowHandler(NewWindowAction action, INewWindowHandler handler)
        {
            newWindowAction = action;
            newWindowHandler = handler;
        }

        /// <summary>Runs the callback once a page has loaded: kept, never run, as no page loads.</summary>
        public void WhenLoaded(Action callback)
        {
            onLoaded.Add(callback);
        }

        /// <summary>Exposes a function to the page's scripts; no page script runs to call it.</summary>
        public void RegisterFunction(string name, JSFunction callback)
        {
            registeredFunctions[name] = callback;
        }

        /// <summary>Calls a function of the page's scripts; with no page there is none, and the result is undefined.</summary>
        public JSONNode CallFunction(string name, params JSONNode[] arguments)
        {
            return new JSONNode();
        }
    }

    /// <summary>Forwards the pointer over a UI element to the browser it sits on.</summary>
    public class PointerUIGUI : MonoBehaviour
    {
        public bool enableMouseInput = true;
        public bool enableTouchInput = true;
        public bool enableVRInput = false;
        public bool enableFPSInput = false;
        public bool automaticResize = true;
    }
}
