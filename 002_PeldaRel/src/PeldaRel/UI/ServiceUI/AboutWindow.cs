/*
 * Shows an about popup. On the first layout check that finds no element, it turns the grey
 * background on and loads the prefab-backed element under the parent rect. The element then fills
 * its version text and sends its close button to the global canvas.
 */
using PeldaRel.UI.Common;
using UnityGUIFramework.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.ServiceUI
{
    public class AboutWindow : UGUILayout
    {
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                GlobalCanvas.SetGreyBackgroundActive(true);

                Element = UIMgr.Load<AboutWindowUI>(Parent.Rect);
                Element.gameObject.AddComponent<GlobalPopupPanel>();
            }
        }
    }

    [Alias(prefabName = "ServiceUI/AboutWindow")]
    class AboutWindowUI : UIElement
    {
        [SerializeField]
        private Button close;

        [SerializeField]
        private Text version;

        protected override void Start()
        {
            string appName = AM3D.program.App.ApplicationName_CH;
            string versionInfo = PeldaRel.Common.VersionInfo.GetVersionInfo();
            string value = $"{appName} {versionInfo}";
            version.text = value;

            close.onClick.AddListener(Close);
        }

        protected override void OnEnable()
        {
            // Moving to the last sibling draws the popup above its siblings while it is enabled;
            // on disable it drops back to index 1.
            transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            transform.SetSiblingIndex(1);
        }

        private void Close()
        {
            GlobalCanvas.Singleton.CloseAboutWindow();
        }
    }
}
