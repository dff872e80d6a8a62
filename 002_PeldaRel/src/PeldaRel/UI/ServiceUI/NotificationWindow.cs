/*
 * Shows one notification as a web page in an embedded browser sized from the notification record,
 * and saves the record once it is acknowledged. The constructor only builds the layout children.
 * CreateElements later makes the element, applies the size and sets isCreated. Open waits for that
 * and for the browser, hooks a page callback, loads the page and keeps its coroutine running until
 * acknowledge turns true, either from the page callback or from Close.
 */
using System;
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using ZenFulcrum.EmbeddedBrowser;
using Browser = PeldaRel.UI.Common.BrowserEwb;

namespace PeldaRel.UI.ServiceUI
{
    public class NotificationWindow : UGUILayout
    {
        private AnimizNotificationResponse notification;
        private Browser browserEwb;
        private Button closeButton;
        /// <summary>
        /// Set at the end of CreateElements; Open polls it so it never navigates before the element
        /// and its size exist.
        /// </summary>
        private bool isCreated = false;

        public NotificationWindow(AnimizNotificationResponse notification)
        {
            name = "Notification Window";
            this.notification = notification;
            browserEwb = new Browser(
                    "BrowserEwb",
                    UGUILayoutOptions.Padding(0));
            closeButton = new Button(
                "",
                ResMgr.Load<Sprite>("CloseWindow"),
                Close,
                default,
                false,
                UGUILayoutOptions.Size(24, 24, UGUILayoutOption.Align.TopRight, -5, -5));
            closeButton.Transition = ButtonColorBlock.Transparent;

            // The colour profile is optional: when it is null the button keeps the transparent
            // transition set above.
            var buttonColor = ResMgr.Load<QualaDex.Serializable.ColorProfile>("Settings/CloseButtonColors");
            if (buttonColor != null)
            {
                closeButton.Foreground = new ButtonColorBlock
                {
                    Deactived = buttonColor["Deactived"],
                    Actived = buttonColor["Actived"],
                    Hovered = buttonColor["Hovered"],
                    Normal = buttonColor["Normal"],
                };
            }

            AddElements(browserEwb, closeButton);
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;
            Element = CreateBlankInstance<NotificationWindowUI>();

            UpdateGUIOptions();
            // The size comes from the notification held when the element is created, so a
            // different record passed to Open later does not resize the window.
            UGUILayoutOptions.Size(
                notification.width,
                notification.height,
                UGUILayoutOption.Align.MiddleCenter,
                0,
                0).Apply(this);

            isCreated = true;

            GlobalCanvas.SetGreyBackgroundActive(true);
        }

        internal IEnumerator Open(AnimizNotificationResponse notification)
        {
            this.notification = notification;
            while (!isCreated)
                yield return new WaitForEndOfFrame();

            while (!browserEwb?.Browser?.Browser)
                yield return new WaitForEndOfFrame();

            // The function is registered only after the page has loaded, so the page script can
            // call window.onAcknowledgeClick to set acknowledge.
            browserEwb.Browser.Browser.WhenLoaded(() =>
            {
                string func = string.Format(@"window.onAcknowledgeClick");
                browserEwb.Browser.Browser.RegisterFunction(func, OnAcknowlegdeClick);
            });
            browserEwb.Browser.GoTo(notification.htmlUrl);

            SetVisible(true);
            // Callers that yield on Open resume only after acknowledgement, whether it comes from
            // the page or from Close.
            while (!notification.acknowledge)
                yield return new WaitForEndOfFrame();
        }

        internal void Close()
        {
            // Closing counts as acknowledgement, so the record is saved and a pending Open
            // coroutine ends.
            OnAcknowlegdeClick(null);
            SetVisible(false);
        }

        private void OnAcknowlegdeClick(JSONNode args)
        {
            notification.acknowledge = true;
            var json = JsonMapper.ToJson(notification);
            var folder = Path.Combine(Storage.DocumentRoot, "Record\\Notification");
            Storage.EnsureFolder(folder);
            // Appending one separator to the resolved folder keeps a sibling folder whose name
            // merely starts with the same text from passing the prefix test. An id that resolves
            // outside the folder, for example through parent-directory segments, is not written,
            // though acknowledge stays true.
            var folderRoot = Path.GetFullPath(folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var file = Path.GetFullPath(Path.Combine(folder, notification.id + ".json"));
            if (!file.StartsWith(folderRoot, StringComparison.OrdinalIgnoreCase))
                return;
            File.WriteAllText(file, json);
        }
    }

    public class NotificationWindowUI : UIElement
    {
        protected override void OnEnable()
        {
            transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            transform.SetSiblingIndex(1);
        }
    }
}
