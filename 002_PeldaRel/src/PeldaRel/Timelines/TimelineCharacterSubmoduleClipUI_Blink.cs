/*
 * Clip view for blink clips: it blanks the label once a clip is set, and after a delete marks the
 * timeline GUI dirty so the view is refreshed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.EditorUI;
using PeldaRel.UI;

namespace PeldaRel.Timelines {
	class TimelineCharacterSubmoduleClipUI_Blink : TimelineCharacterSubmoduleClipUI {
		protected override void ApplyNewSizeDelta () {
			base.ApplyNewSizeDelta ();
		}

		protected override void onSetTimelineClip () {
			base.onSetTimelineClip ();
			if ( TxtLabel ) {
				TxtLabel.text = "";
			}
		}

		public override void DoDelete () {
			base.DoDelete ();
			PeldaRelEditor.Editor.TimelineGUI.SetDirty ();
		}


		
	}
}
