/*
 * Lays out the FBX import window. On the first layout pass it loads the window UI and applies the
 * layout options. It then adds one text row under the window's settings container for each entry
 * of the FBX import settings asset. The Element check keeps later passes from building the window
 * or the rows again.
 */
using System.Collections;
using PeldaRel.UI.EvravelEditor;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EvravelEditor
{
    public class FBXImportWindow : UGUILayout
    {
        internal FBXImportWindowUI FBXImportWindowUI;
        public FBXImportWindow(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            
        }

        protected override IEnumerator checkMe()
        {
            yield return null;    
            if (this.Element == null)
            {
                this.Element = FBXImportWindowUI = UIMgr.Load<FBXImportWindowUI>(this.Parent.Rect);
                this.UpdateGUIOptions();
                InstantiateComponent();
            }
            
        }

        private void InstantiateComponent()
        {
            ImportSettingConfigs ImportSettingConfigs = ResMgr.Load<ImportSettingConfigs>("Profile/ImportWindow/FBXImportSettingConfigs");
            FBXImportSettingUI FBXImportSettingUIPrefab = ResMgr.Load<FBXImportSettingUI>("EditorUI/ImportUI/Setting");
            foreach(var config in ImportSettingConfigs.ConfigTable)
            {
                // Each row shows SettingContent, and the rows follow ConfigTable order.
                GameObject.Instantiate(FBXImportSettingUIPrefab, FBXImportWindowUI.settings).SettingContent.text = config.SettingContent;
            }  
        }
    }
}
