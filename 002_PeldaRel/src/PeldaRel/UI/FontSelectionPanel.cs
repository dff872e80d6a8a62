/*
 * Declares a font-selection panel whose element is an empty Interactable subclass. Its layout
 * options are built by a static method before the base constructor runs: a background tinted from
 * a loaded color profile, and a fixed 280 by 420 size centered in its parent.
 */
using QualaDex;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;

namespace PeldaRel.UI {

    public class FontSelectionPanelUI : Interactable {

    }
    public class FontSelectionPanel : UGUILayout {
        private FontSelectionPanelUI panel;

        public FontSelectionPanel() : base("字体选择面板", GetOptions()) {

        }

        protected override IEnumerator CreateElements() {
            this.Element = this.panel = CreateBlankInstance<FontSelectionPanelUI>();
            yield return NOD();
        }
        private static UGUILayoutOption[] GetOptions() {
            // This runs inside the base constructor call, so it cannot touch instance fields. The
            // background color comes from the profile entry keyed 背景.
            var p_old = ResMgr.GlobalUI.Load<QualaDex.Serializable.ColorProfile>("FontSelectionColor");
            return new UGUILayoutOption[]{
                UGUILayoutOptions.Background(p_old["背景"], "rectable_r6"),
                UGUILayoutOptions.Size(280, 420,anchor:UGUILayoutOption.Align.Center)
            };
        }
    }
}
