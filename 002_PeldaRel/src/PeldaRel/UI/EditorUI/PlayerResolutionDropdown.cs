/*
 * Dropdown that turns the selected label into a render resolution and applies it through the
 * editor. Blank labels are logged and ignored. Labels are matched case-insensitively, and any
 * label not listed falls back to Auto.
 */
using System.Collections.Generic;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.EditorUI
{
    internal class PlayerResolutionDropdown : PlayerDropdown
    {
        public PlayerResolutionDropdown(string name, List<string> dropdownOptions, params UGUILayoutOption[] options) : base(name, dropdownOptions, options)
        {
            OnOptionStringChanged = optionChanges;
        }

        public PlayerResolutionDropdown(string name, List<string> dropdownOptions,string tip, params UGUILayoutOption[] options) : base(name, dropdownOptions, tip, options)
        {
            OnOptionStringChanged = optionChanges;
        }

        private void optionChanges(string obj)
        {
            // A blank or whitespace label leaves the current resolution as it is.
            if (string.IsNullOrWhiteSpace(obj))
            {
                EvravelDebug.LogError("不能设置为空白的解决项");
                return;
            }

            // Lowercasing lets "1080P" or "4K" match the lowercase cases. For example, "1080P"
            // becomes "1080p" and selects P1080.
            obj = obj.ToLower();
            // Any label not matched by the switch, such as "360p", keeps this default and applies
            // Auto.
            RenderResolutionConfig config = RenderResolutionConfig.Auto;
            switch (obj)
            {
                case "auto":
                    config = RenderResolutionConfig.Auto;
                    break;
                case "450p":
                    config = RenderResolutionConfig.P450;
                    break;
                case "720p":
                    config = RenderResolutionConfig.P720;
                    break;
                case "1080p":
                    config = RenderResolutionConfig.P1080;
                    break;
                case "2.5k":
                    config = RenderResolutionConfig.P2_5K;
                    break;
                case "4k":
                    config = RenderResolutionConfig.P4K;
                    break;
            }
            PeldaRelEditor.Editor.AdjustRenderResolution(config);
        }
    }
}
