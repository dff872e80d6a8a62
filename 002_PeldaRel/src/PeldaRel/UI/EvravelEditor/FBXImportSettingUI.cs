/*
 * Row prefab whose SettingContent text FBXImportWindow fills from one import setting entry.
 */
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ImportUI/Setting")]
    class FBXImportSettingUI : UIElement
    {
        public Text SettingContent;
    }
}
