/*
 * Asset type, creatable from the asset menu, holding the list of import setting entries whose
 * SettingContent texts FBXImportWindow shows as rows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PeldaRel.UI.EvravelEditor
{
    [CreateAssetMenu(fileName = "ImportSettingConfigs",menuName = "Evravel/Import Setting Configs")]
    class ImportSettingConfigs : ScriptableObject
    {
        public string ConfigName;
        public List<ImportSettingConfig> ConfigTable;
    }

    [System.Serializable]
    class ImportSettingConfig
    {
        public string SettingName;
        public string SettingContent;
    }
}
