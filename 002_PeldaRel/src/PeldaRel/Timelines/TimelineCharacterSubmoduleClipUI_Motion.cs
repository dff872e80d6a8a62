/*
 * Clip view for animation clips that labels each clip with its motion name, as shortened by the
 * character animations window.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.EditorUI;
using UnityGUIFramework.Core;
using TMPro;
using PeldaRel.UI;

namespace PeldaRel.Timelines {
	class TimelineCharacterSubmoduleClipUI_Motion : TimelineCharacterSubmoduleClipUI {
		/// <summary>
		/// Null when the assigned clip is not an animation clip.
		/// </summary>
		protected new TimelineCharacterAnimate.RoleAnimTimelineClip ClipData {
			get {
				return clip as TimelineCharacterAnimate.RoleAnimTimelineClip;
			}
		}

		protected override void onSetTimelineClip () {
			var optimized_name = CharacterAnimationsWindow.singleton.OptimizeAnimationName ( ClipData.value.motion );
			name = optimized_name;
			TxtLabel.text = name;
		}

		public override void UpdateDisplayWhileTimelineRefresh () {
			base.UpdateDisplayWhileTimelineRefresh ();
		}
	}
}
