using System;
using System.Collections.Generic;
using System.Linq;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PeldaRel
{
    /// <summary>
    /// The editor's shortcut keys: an entry of the shortcut table that the shortcut help lists
    /// (Profile/ShortcutKeyConfig) runs the editor command of its name when its last key goes down
    /// while the keys before it are held. Delete and the focus key are read by the code that acts
    /// on them. No shortcut runs while a text field has the focus, so typing stays typing.
    /// </summary>
    public class ShortcutKeyModule : EditorModulePlugin
    {
        ShortcutKeysConfig table;
        Dictionary<string, Action> commands;

        public override void Start()
        {
            table = ResMgr.Load<ShortcutKeysConfig>("Profile/ShortcutKeyConfig");
            commands = new Dictionary<string, Action>
            {
                { "撤销", Editor.SendUndo },
                { "重做", Editor.SendRedo },
                { "复制", Editor.SendCopy },
                { "粘贴", Editor.SendPaste },
                { "保存", Editor.SaveAndLoad.Save },
                { "打开", () => AM3D.program.App.Invoke("BrowserAndOpenProject") },
                { "播放", () => { if (Player.isPlaying) Player.Pause(); else Player.Resume(); } },
            };
        }

        public override void UpdateModule()
        {
            if (table == null || IsTyping()) return;
            foreach (var entry in table.ShortcutKeyConfigs)
            {
                if (commands.TryGetValue(entry.KeyName, out var command) && Pressed(entry.KeyCodes))
                {
                    Program.SafeRun(command, "快捷键 " + entry.KeyName + " 执行失败");
                    return;
                }
            }
        }

        static bool IsTyping()
        {
            var selected = EventSystem.current?.currentSelectedGameObject;
            return selected != null && (selected.GetComponent<UnityEngine.UI.InputField>()?.isFocused == true
                || selected.GetComponent<TMPro.TMP_InputField>()?.isFocused == true);
        }

        /// <summary>The last key goes down this frame with the others held; either Ctrl, Shift or Alt counts for its left key.</summary>
        static bool Pressed(List<KeyCode> keys)
        {
            return Input.GetKeyDown(keys[keys.Count - 1]) && keys.Take(keys.Count - 1).All(Held);
        }

        static bool Held(KeyCode key)
        {
            switch (key)
            {
                case KeyCode.LeftControl: return UserInputUtility.Ctrl;
                case KeyCode.LeftShift: return UserInputUtility.Shift;
                case KeyCode.LeftAlt: return UserInputUtility.Alt;
                default: return Input.GetKey(key);
            }
        }
    }
}
