/*
 * Button element that shows the window size and UI scale, and opens the dropdown passed in through
 * Initialze. Initialze must run before a click arrives. Start wires the click and writes the first
 * label. Update polls WmdMgr.size every frame and rewrites the label only when the size changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityEngine.Events;

namespace PeldaRel.UI.Common
{
    [Alias(prefabName = "GlobalUI/ResolutionDropdownButton")]
    internal class ResolutionDropdownButtonUI : UIElement
    {
        [SerializeField]
        Button resolutionDropdownButton;
        [SerializeField]
        Text text;
        ResolutionDropdown resolutionDropdown;
        Vector2Int resolution;
        public void Initialze(ResolutionDropdown resolutionDropdown)
        {
            this.resolutionDropdown = resolutionDropdown;
        }
        protected override void Start()
        {
            resolutionDropdownButton.onClick.AddListener(OpenDropdownMenu);
            _ = AM3D.program.WmdMgr;
            var res = AM3D.program.WmdMgr.size;
            // The shown height is size.y plus 40; for example, a size of 1280x680 at scale 1 reads
            // "1280 X 720 / 1X".
            text.text = $"{res.x} X {res.y + 40} / {Global.Program.UIScale}X";
        }
        void Update()
        {
            var res = AM3D.program.WmdMgr.size;
            // resolution starts at its default (0,0) because Start never sets it, so the first
            // Update with a nonzero size rewrites the label again and caches that size.
            if (res != resolution)
            {
                _ = AM3D.program.WmdMgr;
                resolution = res;
                text.text = $"{res.x} X {res.y + 40} / {Global.Program.UIScale}X";
            }
        }
        void OpenDropdownMenu()
        {
            resolutionDropdown.SetVisible(true);
        }
    }
}
