/*
 * Layout for the resolution button. The constructor creates the dropdown layout and registers it
 * as a child. checkMe waits one frame, then loads the button prefab under the parent's rect once
 * and passes it the dropdown to open on click.
 */
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// 按钮
    /// </summary>
    internal class ResolutionDropdownButton : UGUILayout
    {
        ResolutionDropdownButtonUI ResolutionDropdownButtonUI;

        readonly ResolutionDropdown resolutionDropdown;

        public ResolutionDropdownButton(string name, params UGUILayoutOption[] options) : base(name, options) 
        {
            resolutionDropdown = new ResolutionDropdown("分辨率下拉菜单");
            AddElements(resolutionDropdown);
        }

        protected override System.Collections.IEnumerator checkMe()
        {
            yield return null;
            // The null check makes repeated checkMe calls create the prefab only once.
            if (Element == null)
            {
                Element = ResolutionDropdownButtonUI = UIMgr.Load<ResolutionDropdownButtonUI>(Parent.Rect);
                Element.name = this.name;
                Element.MarkAsAutoLayoutElement();

                ResolutionDropdownButtonUI.Initialze(resolutionDropdown);
                UpdateGUIOptions();
            }
        }
    }
}
