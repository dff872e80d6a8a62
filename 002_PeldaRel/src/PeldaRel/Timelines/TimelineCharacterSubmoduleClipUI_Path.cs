/*
 * Clip view for character path clips. A rotation path is drawn in one colour with a fixed label
 * and no markers. A translation path gets another colour and one orange marker per path key,
 * placed by the key's time relative to the clip start. Double-clicking opens the rotation editor
 * for the clip, or the path editor at the clip's middle time.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.EditorUI;
using UnityGUIFramework.Core;
using TMPro;
using System.Collections.Generic;

namespace PeldaRel.Timelines {
	[AddComponentMenu ( "__hide__/时间轴/角色线路片段UI" )]
	class TimelineCharacterSubmoduleClipUI_Path : TimelineCharacterSubmoduleClipUI {
		
        Color
            rotate_item_color = VisionHelper.ToColor ( 0x4361EE ),
            tranlate_item_color = VisionHelper.ToColor ( 0x5C588C );
		TimelineCharacterPath.RolePathTimelineClip clipReference;
		CharacterMotivate pathReference;
        List<Palette> palettes = new List<Palette> ();

		bool isRotate;
		RectTransform container;

		protected override void onSetTimelineClip () {
			base.onSetTimelineClip ();
			name = "角色线路片段UI";
			clipReference = clip as TimelineCharacterPath.RolePathTimelineClip;
			pathReference = clipReference.value;
			isRotate = VisionHelper.IsRotatePath ( this.pathReference );
			UpdateTimelinePathClipUI ();
		}

		/// <summary>
		/// Re-positions the existing markers from the current path start without recreating them.
		/// </summary>
		public override void UpdateDisplayWhileTimelineRefresh () {
			base.UpdateDisplayWhileTimelineRefresh ();
            float start = pathReference.start;
            foreach ( var p in palettes ) {
                p.refresh ( start );
            }
		}

		public override void OnDoubleClick () {
            
			var parent = clip.Parent as TimelineCharacterPath;
			EvravelDebug.LogError (parent.GetType().Name);
			if ( isRotate ) {
				parent.TouchToEditRotateAction ( clipReference );
				EvravelDebug.LogError ( "旋转路径编辑器" );
			} 
			else {
				// Midpoint of the clip; for example, start 2 and end 6 give 4.
				float middle = clip.EndTime + clip.StartTime;
				middle *= 0.5f;
                parent.TouchToEditPathAt ( middle );
                EvravelDebug.LogError ( "平移路径编辑器" );
			}
		}

		private void UpdateTimelinePathClipUI () {
			TxtLabel.text = isRotate ? "旋转" : "";
			MainGraphic.color = isRotate ? rotate_item_color : tranlate_item_color;

			if (!isRotate) {
				DrawPalette ();
			}
			else {
				ClearPalette ();
			}
		}

		/// <summary>
		/// Existing markers are destroyed first so that redraws never stack duplicates. The
		/// container is created once, stretched over this view and given a RectMask2D.
		/// </summary>
		private void DrawPalette () {
			ClearPalette ();
			if ( !container ) {
				container = new GameObject ( "Palettes" ).AddComponent<RectTransform> ();
				container.SetParent ( this.transform );
				container.SetAsDefaultValue ();
				container.SetAsAlignParentAnchor ();
                container.RawComponent<RectMask2D>();
			}

			foreach ( var sp in pathReference.Keys ) {
				GameObject obj = new GameObject ( "Palette" );
				obj.transform.SetParent ( container );
				obj.AddComponent<RectTransform> ().SetAsDefaultValue ();
				Palette palette = obj.AddComponent<Palette> ();
				palette.Init ();
				palette.Reference = sp;
                palette.refresh ( pathReference.start );
                palettes.Add ( palette );
			}
            EvravelDebug.TipsWarning ( "路点重绘" );
		}

		private void ClearPalette () {
			var count = palettes.Count;
			if ( count == 0 ) {
				return;
			}
			for ( int i = 0; i < count; i++ ) {
				Destroy ( palettes[ i ].gameObject );
			}
			palettes.Clear ();
		}
        
		/// <summary>
		/// Marker image for one path key, anchored to the left edge at half height.
		/// </summary>
		class Palette : Image {
            internal RoleNaviPathKey Reference;

            public float position {
                set {
                    this.rectTransform.anchoredPosition = Vector2.right * value;
				}
			}

			/// <summary>
			/// Converts seconds to pixels; for example, 2 seconds at 100 pixels per second puts the
			/// marker 200 pixels from the left edge.
			/// </summary>
			public float position_by_time {
				set {
					name = "palette_" + value;
					this.position = value * PeldaRelEditor.Editor.TimelineSystem.Time2Pixels;
				}
			}

            public void Init ()
            {
                this.sprite = ResMgr.Load<Sprite> ( "path_palette" );
                this.rectTransform.anchorMax = this.rectTransform.anchorMin = new Vector2 ( 0, 0.5f );
                this.type = Type.Simple;
                this.color = VisionHelper.ToColor ( 0xF67F1B );
                this.SetNativeSize ();
            }

			/// <summary>
			/// The offset is measured from the clip's start, so a key at 5 on a clip starting at 3
			/// sits 2 seconds in. Time2Pixels is read on each call, so refreshing picks up a
			/// changed scale.
			/// </summary>
			internal void refresh ( float start ) {
				position_by_time = Reference.time - start;
			}
		}
		
    }
}
