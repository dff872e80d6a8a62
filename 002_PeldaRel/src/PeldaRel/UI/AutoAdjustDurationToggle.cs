/*
 * Wraps a Toggle whose look comes from a custom prefab loaded through ResMgr, and exposes that
 * prefab's on/off state as IsOn. AfterCreateUI caches Element cast to AutoAdjustDurationToggleUI,
 * and IsOn reads through that cached reference, so IsOn cannot be read before AfterCreateUI has
 * run.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.Module;

namespace PeldaRel.UI
{
    /// <summary>
    /// 时间调整
    /// </summary>
    class AutoAdjustDurationToggle : Toggle
    {
        /// <summary>
        /// 时间调整UI
        /// </summary>
        private AutoAdjustDurationToggleUI toggleUI;



        /// <summary>
        /// 时间调整
        /// </summary>
        /// <param name="name"></param>
        /// <param name="options"></param>
        public AutoAdjustDurationToggle(string name, params UGUILayoutOption[] options) : base(name, options)
        {

        }
        /// <summary>
        /// 是否自动调整时长
        /// </summary>
        internal bool IsOn => toggleUI.IsOn;

        protected override IEnumerator AfterCreateUI()
        {
            // Waits one frame before reading Element; the `as` cast leaves toggleUI null if
            // Element is not an AutoAdjustDurationToggleUI.
            yield return null;
            toggleUI = Element as AutoAdjustDurationToggleUI;
        }

        protected override ToggleUI GetCustomPrefab()
        {
            return ResMgr.Load<AutoAdjustDurationToggleUI>("EditorUI/SubtitlesUI/AutoAdjustDurationToggle");
        }
    }
}
