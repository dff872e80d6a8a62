/*
 * Row UI for a whole character. It owns six sub-module rows, hands each one the matching child
 * timeline when a character timeline is set, and passes prepare, recycle and refresh on to them.
 * It handles the name field, recording renames in the editor history, and toggles the fold state
 * that hides every row except main. It also mirrors interactability into the character's lock
 * state and routes clip double-clicks to the child timeline that edits them.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;

namespace PeldaRel.Timelines {
    /// <summary>
    /// 在角色管理中调用，这个UI只负责角色时间轴的实现
    /// </summary>
    [Alias ( prefabName = "EditorUI/Timelines/TimelineCharacterUI" )]
    public class TimelineCharacterUI : PeldaRel.EditorUI.TimelineUI {
        public const string GenericContentType = "TimelineCharacterUI";

		[SerializeField] [Header ( "角色时间轴内容" )] InputField roleNameField;

        [SerializeField] TimelineCharacterSubmoduleUI main;
        [SerializeField] TimelineCharacterSubmoduleUI path;
        [SerializeField] TimelineCharacterSubmoduleUI anim;
        [SerializeField] TimelineCharacterSubmoduleUI dialog;
        [SerializeField] TimelineCharacterSubmoduleUI emotion;
        [SerializeField] TimelineCharacterSubmoduleUI blink;
		[SerializeField][Header("其他")] Button folderButton;
		[SerializeField] MaskableGraphic foldGraphic;

		public TimelineCharacter RoleTimeline;

		protected override void Start () {
           
            // Display names for the rows. RoleTimeline must already be set when Start runs, since
            // the lock callback is attached to it here.
            main.ModuleName = "主空间";
            path.ModuleName = "角色线路";
            anim.ModuleName = "动画模块";
            dialog.ModuleName = "对话模块";
            emotion.ModuleName = "表情模块";
            blink.ModuleName = "眨眼模块";
			roleNameField.onValueChanged.AddListener ( tryUpdateRoleName );
			roleNameField.onEndEdit.AddListener ( submitNewRoleName );
            folderButton.onClick.AddListener ( setFoldStateRevers );
			RoleTimeline.OnRoleLockStateChanged = OnRoleLockStateChanged;
        }

        public override EditorUI.TimelineClipUI GetPrefab () {
            var go = new GameObject ( "empty." );
            return go.AddComponent<PeldaRel.EditorUI.TimelineClipUI> ();
        }

		/// <summary>
		/// Toggles fold on the character timeline, which changes its height. It then turns the fold
		/// icon 90 degrees about z when folded and back to 0 when open.
		/// </summary>
		private void setFoldStateRevers () {
			if ( this.Timeline != null ) {
                var timeline = RoleTimeline;
				var fold = timeline.Fold;
				fold = !fold;
				timeline.SetFold ( fold );
				var angle = 0f;
				if ( fold ) {
					angle = 90;//若fold为true则显示fold图标，則旋轉90度
				}
				foldGraphic.transform.localEulerAngles = Vector3.forward * angle;
				onIsFoldStateChanged ();
			}
        }

		/// <summary>
		/// Builds an undoable record holding the new and current names, with callbacks that set
		/// either one; Redo is called at once to apply the rename.
		/// </summary>
		private void submitNewRoleName (string newName) {
            var record = PeldaRelEditor.Editor.History.CreateRecord (
                RoleTimeline.Role, // 操作对象
                newName, // 新的名字
                RoleTimeline.Role.name, // 旧的名字
                rec => ( ( CharacterBehaviour ) rec.Target ).SetName ( ( string ) rec.NewState ),
                rec => ( ( CharacterBehaviour ) rec.Target ).SetName ( ( string ) rec.OldState ),
                null, null );
            record.Redo ();
		}

		private void tryUpdateRoleName (string arg0) {
			
		}

		/// <summary>
		/// Skips the update when the lock state already matches, that is, locked exactly when not
		/// interactable.
		/// </summary>
		internal void OnRoleLockStateChanged (bool isLocked) {
            if ( isLocked == !this.Interactable ) {
                return;
            }
            onCustomFeaturesChanged ( lockState );
		}

        /// <summary>
        /// A non-interactable row marks the character as locked, and then the lock callback is
        /// invoked with the character timeline.
        /// </summary>
        protected override void onTimelineSetInteractable () {
            base.onTimelineSetInteractable ();
            RoleTimeline.IsLocked = !Interactable;
            RoleTimeline.OnLockStateChanged ( RoleTimeline );
        }

        public override void Recycle () {
			base.Recycle ();
			NotifySubmodule ( ( sub ) => {
				sub.Recycle ();
			} );
        }

        public override void Prepare () {
			base.Prepare ();
			NotifySubmodule ( ( sub ) => {
				sub.Prepare ();
			} );
        }

        /// <summary>
        /// Every sub row must get its timeline through RenewTimeline before OnSetNewRoleTimeline
        /// runs, since the latter rebuilds each clip view from that timeline. The fold state is
        /// then applied for the new character.
        /// </summary>
        protected override void onSetNewtimeline () {
			base.onSetNewtimeline ();
            RoleTimeline = this.Timeline as TimelineCharacter;
            main?.RenewTimeline ( RoleTimeline.mainTimeline );
            path?.RenewTimeline ( RoleTimeline.pathTimeline );
            anim?.RenewTimeline ( RoleTimeline.animTimeline );
            dialog?.RenewTimeline ( RoleTimeline.dialogTimeline );
            emotion?.RenewTimeline ( RoleTimeline.emotionTimeline );
			blink?.RenewTimeline ( RoleTimeline.blinkTimeline );
			NotifySubmodule ( ( sub ) => {
				sub.OnSetNewRoleTimeline ( this );
			} );
			roleNameField.text = RoleTimeline.Role.name;

            onIsFoldStateChanged ();
		}

        public override void Refresh ( float offset ) {
            base.Refresh ( offset );
            NotifySubmodule ( ( sub ) => {
                sub.Refresh ( offset );
            } );
        }

		/// <summary>
		/// Main stays visible in both states; the other five rows hide when folded, and the
		/// timeline GUI is marked dirty so it lays out again.
		/// </summary>
		void onIsFoldStateChanged () {
			var isfold = RoleTimeline.Fold;
			path?.SetVisible ( !isfold );
			anim?.SetVisible ( !isfold );
			dialog?.SetVisible ( !isfold );
			emotion?.SetVisible ( !isfold );
			blink?.SetVisible ( !isfold );
			PeldaRelEditor.Editor.TimelineGUI.SetDirty ();
		}

		/// <summary>
		/// Calls the rows in the fixed order main, path, anim, dialog, emotion, blink, and skips
		/// any that is unassigned or destroyed.
		/// </summary>
		protected virtual void NotifySubmodule ( System.Action<TimelineCharacterSubmoduleUI> call ) {
			//这里不建议反射，相对比周转形成的额其他代价，反射消耗大约可以无视
            if ( main ) {
                call ( main );
            }
            if ( path ) {
                call ( path );
            }
            if ( anim ) {
                call ( anim );
            }
            if ( dialog ) {
                call ( dialog );
            }
            if ( emotion ) {
                call ( emotion );
            }
            if ( blink ) {
                call ( blink );
            }
        }

        /// <summary>
        /// Checks run in order: blink, emotion and dialog by view type, then animation and path by
        /// clip type. Blink does nothing. Animation and path act at the clip's midpoint; for
        /// example, a clip from 1 to 3 gives 2.
        /// </summary>
        public virtual void TouchDoubleClickedClip ( TimelineCharacterSubmoduleClipUI item ) {
            var clip = item?.clip;

            if ( clip == null ) {
                EvravelDebug.TipsWarning ( "内容为空,无法响应双击处理,这个时间轴UI元素可能有错误" );
                return;
            }

            if ( item is TimelineCharacterSubmoduleClipUI_Blink ) {

            } else if ( item is TimelineCharacterSubmoduleClipUI_Emotion emoclip ) {
                RoleTimeline.emotionTimeline.ChangeEmotionFor ( emoclip );
            } else if ( item is TimelineCharacterSubmoduleClipUI_Dialog dialog ) {
                RoleTimeline.dialogTimeline.EditDialog ( dialog );
            } else if ( clip is TimelineCharacterAnimate.RoleAnimTimelineClip ) {
                float middle = clip.EndTime + clip.StartTime;
                middle *= 0.5f;
                RoleTimeline.animTimeline.ChangeOrCreateMotion ( middle );
            } else if ( clip is TimelineCharacterPath.RolePathTimelineClip ) {
                float middle = clip.EndTime + clip.StartTime;
                middle *= 0.5f;
                RoleTimeline.pathTimeline.TouchToEditPathAt ( middle );
            } else {
                
                EvravelDebug.TipsWarning ( $"内容'{item?.name}'双击了但是没有执行任何操作" );
            }

        }
    }
}
