/*
 * Shows the player's current time and total length as a fixed-width text label, refreshed every
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityGUIFramework.Core;

namespace PeldaRel.EditorUI {
    public class PlayerTimeBlock : UGUILayout {
        private PlayerTimeTextBehaviour TimeText;
        public PlayerTimeBlock() : base("时间", new[]  {
                UGUILayoutOptions.Width(128, anchor: UGUILayoutOption.Align.CenterLeft, 0, 0, 0) }) {
        }
        protected override System.Collections.IEnumerator CreateElements() {
            Element = TimeText = CreateBlankInstance<PlayerTimeTextBehaviour>();
            
            UpdateGUIOptions();
            TimeText.Init();
            yield return NOD();
        }

        private class PlayerTimeTextBehaviour : UIElement {
            Text txt;
            string darkColor; 
            private void Update() {
                // Until the editor has a player, the placeholder set in Init stays. Otherwise the
                // current time is followed by the maximum, wrapped in a rich-text color tag using
                // the dimmer colour.
                if (PeldaRelEditor.Editor.Player == null) { return; }
                txt.text = $"{StringHelper.GetTimeStringMS(Player.Time.time)}<color=#{darkColor}> / {StringHelper.GetTimeString(Player.Time.Max)}</color>";
            }
            internal void Init() {
                txt = gameObject.AddComponent<Text>();
                txt.SetAsDefaultValue();
                txt.color = Color.white;
                txt.text = "--:-- / --:--";
                // Hex form of the named icon-text colour, inserted into the color tag in Update.
                darkColor = VisionHelper.GetRGBHexString(ResMgr.GenericColors["文本图标"]);
            }
        }
    }
}
