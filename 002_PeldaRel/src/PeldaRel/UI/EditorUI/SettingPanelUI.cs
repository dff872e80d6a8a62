/*
 * Settings panel view that adds nothing beyond the start-up inherited from EditorPanelUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.Properties;
using PeldaRel.UI.Setting;

namespace PeldaRel.UI.EditorUI
{
    class SettingPanelUI : EditorPanelUI
    {
        protected override void Start()
        {
            base.Start();
        }
    }
}
