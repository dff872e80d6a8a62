/*
 * Shows a popup saying the current version from VersionInfo.GetVersionInfo() is the latest;
 * enabling it raises it above its siblings, and the confirm button hides it.
 */
using PeldaRel.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.ServiceUI
{
    [Alias(prefabName = "ServiceUI/LattestVersionWindow")]
    public class LattestVersionWindowUI : UIElement
    {
        [SerializeField] private Text versionInfo;
        [SerializeField] private Button confirm;
        protected override void Start()
        {
            name = "最新版本弹窗";
            versionInfo.text = "当前版本 : " + VersionInfo.GetVersionInfo() + "\n已经是最新版本啦!!!";
            confirm.onClick.AddListener(Close);
        }

        protected override void OnEnable()
        {
            transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            // Moves the hidden window back to sibling index 1, so later siblings draw over it
            // until OnEnable raises it again.
            transform.SetSiblingIndex(1);
        }

        private void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
