/*
 * Represents one character as a composite timeline row holding six child timelines (main, path,
 * animation, dialog, emotions, blink), each built from the same character behaviour. The row draws
 * no clips itself: ComputeNeedToDrawItem only asks every child to recompute and returns an empty
 * list. Selection is read from the character, and folding switches the row height between 155 and
 * 35.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;

namespace PeldaRel.Timelines {

    /// <summary>
    /// 此时间轴包含以下几个子时间轴:
    /// RolePathTimeline
    /// RoleAnimTimeline
    /// RoleTalkTimeline
    /// RoleEmotionTimeline
    /// RoleBlinkTimeline
    /// </summary>
    public class TimelineCharacter : Timeline {
        public override List<TimelineClip> TimelineClips { get; } = new List <TimelineClip> ();

        internal TimelineCharacterMain mainTimeline;
        public TimelineCharacterPath pathTimeline;
        public TimelineCharacterAnimate animTimeline;
        public TimelineCharacterDialog dialogTimeline;
        public TimelineCharacterEmotions emotionTimeline;
        public TimelineCharacterBlink blinkTimeline;

        CharacterBehaviour behaviour;

        /// <summary>
        /// Backing field for OnLockStateChanged; it is assigned from outside through the property
        /// setter.
        /// </summary>
        System.Action<TimelineCharacter> onLockStateChanged;

        /// <summary>
        /// Shared empty list returned by ComputeNeedToDrawItem; nothing is added to it.
        /// </summary>
        List <TimelineClip> nonelist = new List <TimelineClip> ();

        public TimelineCharacter (CharacterBehaviour role) {
            Name = "角色-" + role.name;
            Height = 155;
            behaviour = role;

            mainTimeline = new TimelineCharacterMain ( role );
            pathTimeline = new TimelineCharacterPath ( role );
            animTimeline = new TimelineCharacterAnimate ( role );
            dialogTimeline = new TimelineCharacterDialog ( role );
            emotionTimeline = new TimelineCharacterEmotions ( role );
            blinkTimeline = new TimelineCharacterBlink ( role );
        }

        public CharacterBehaviour Role {
            get {
                return behaviour;
            }
            
        }

        public override string ContentType => "TimelineCharacterUI";

        public bool Fold { get; private set; }
        
		public override bool UseSelectableColor {
			get {
                return true;
            }
        }
		/// <summary>
		/// Selection mirrors the character's own flag; the setter ignores the value, so assigning
		/// here changes nothing.
		/// </summary>
		public override bool IsSelected {
            get {
                return Role.isSelected;
            }
            set {
                
            }
        }

        bool isLocked;
        internal bool IsLocked {
            get {
                return isLocked;
            }
            set {
                
                isLocked = value;
            }
        }

        internal System.Action<bool> OnRoleLockStateChanged { get; set; }
        
		/// <summary>
		/// When no handler has been assigned, reading this property first asks the role center to
		/// show quick options for the character and then returns null.
		/// </summary>
		internal System.Action<TimelineCharacter> OnLockStateChanged {
            get {
                if ( onLockStateChanged == null ) {
                    PeldaRelEditor.Editor.RoleCenter.ShowQuickOptions ( behaviour );
                }
                return onLockStateChanged;
			}
			set {
				onLockStateChanged = value;
			}
        }

		public void Enable () {
			
		}

		public void Disable () {
			
		}

		/// <summary>
		/// The path timeline is recomputed first and main last; the returned list stays empty
		/// because the clips belong to the child timelines.
		/// </summary>
		public override List<TimelineClip> ComputeNeedToDrawItem () {
            // 子片段重新运算
            pathTimeline.ComputeNeedToDrawItem ();
			animTimeline.ComputeNeedToDrawItem ();
			dialogTimeline.ComputeNeedToDrawItem ();
			emotionTimeline.ComputeNeedToDrawItem ();
			blinkTimeline.ComputeNeedToDrawItem ();
            mainTimeline.ComputeNeedToDrawItem ();
            // 父节点不需要直接进行运算
			return nonelist;
		}

		public override EditorUI.TimelineClipUI GetPrefab () {
			return null;
		}

        public override void Delete ( TimelineClip clip ) {
        }

		public override void Select ( TimelineClip clip ) {
        }

		/// <summary>
		/// Height follows the fold state: 35 when folded and 155 when open, matching the
		/// constructor's initial 155. The UI hides the child rows separately.
		/// </summary>
		internal void SetFold ( bool isfold ) {
			this.Fold = isfold;
            EvravelDebug.Log ( "Set is fold " + isfold );
			this.Height = isfold ? 35 : 155;
		}
	}
}
