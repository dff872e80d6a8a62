/*
 * Shows a divider line whose Image sprite is taken from Property.Value once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/DivideLine")]
    internal class PropertyUI_Line : BaseItem<Property_Line> {
        [SerializeField] private Image line;
        protected override void Start()
        {
            line.sprite=Property.Value;
        }     
    }
}
