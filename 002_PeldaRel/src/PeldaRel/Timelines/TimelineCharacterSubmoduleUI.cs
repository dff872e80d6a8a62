/*
 * Row UI for one character sub-timeline inside the character row. It takes its timeline from the
 * parent row through RenewTimeline, rebuilds the clip view once the parent row is linked, and
 * opens the timeline's menu on a right-click over the clip area. Double-clicks on clips are passed
 * up to the parent character row, which is found lazily if it was not set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using PeldaRel;
using PeldaRel.EditorUI;
using PeldaRel.Timelines;
using PeldaRel.UI;

namespace PeldaRel.Timelines {
	/// <summary>
	/// 这个时间轴表示时间轴的子模块，RoleMain/RolePath/RoleAnim/RoleDialog
	/// </summary>
	public class TimelineCharacterSubmoduleUI : TimelineUI {
		public string ModuleName {
			get {
				return m_ModuleName;
			}
			set {
				setModuleName ( value );
			}
		}
		public Timeline CharacterSubmodule;
		public TimelineCharacterUI Parent { get; private set; }
		private string m_ModuleName;
		TimelineBodyAgent agent;

        /// <summary>
        /// Hooks pointer-down on the clip view's object through a TimelineBodyAgent. The event
        /// object is replaced, so earlier listeners on it are dropped.
        /// </summary>
        protected override void Start () {
            var clipViewUIGameObject = timelineClipViewUI?.gameObject;
            if ( clipViewUIGameObject ) {
				agent = clipViewUIGameObject.RawComponent<TimelineBodyAgent> ();
				agent.onPointerDownEvent = new UnityButtonClickEvent ();
                agent.onPointerDownEvent.AddListener ( agentWasClicked );

            } else {
                EvravelDebug.LogError ( "这是不正确的,此时应该有显示模块的存在" );
            }
        }

        void agentWasClicked ( PointerEventData.InputButton btn ) {
            switch ( btn ) {
			case PointerEventData.InputButton.Left:
				EvravelDebug.TODO ( "左键点击时间轴" );
				break;
			case PointerEventData.InputButton.Right:
				// Only timelines that implement the menu provider interface produce a menu; others
				// ignore the right-click.
				var menu = this.Timeline as PeldaRel.UI.IMenuDataProvider;
				if ( menu != null ) {
					GlobalCanvas.Singleton.PopupMenu.DrawMenu ( menu.GetMenu () );
				}
                break;
			case PointerEventData.InputButton.Middle:
                //中键点击在时间轴没意义
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// 该模块在子类处理双击事件，此方法提供给子类产生父对象的事件的途径
        /// </summary>
        public virtual void TouchDoubleClickedClip ( TimelineCharacterSubmoduleClipUI item ) {
            // Parent is looked up in the hierarchy only when OnSetNewRoleTimeline has not set it
            // yet.
            if ( Parent == null ) {
                Parent = GetComponentInParent<TimelineCharacterUI> ();
            }

            if ( Parent != null ) {
                Parent?.TouchDoubleClickedClip ( item );
            } else {
                EvravelDebug.LogError ( name + " 无法响应双击事件: 父级处理器不存在" );
            }
        }

        /// <summary>
        /// Expects RenewTimeline to have run first, because UpdateView reads CharacterSubmodule.
        /// </summary>
        internal void OnSetNewRoleTimeline ( TimelineCharacterUI timeline ) {
			Parent = timeline;
            timelineClipViewUI.UpdateView ( CharacterSubmodule, this );
		}

        public void RenewTimeline ( Timeline tl ) {
            // A null timeline logs an exception and disables this component instead of applying
            // it.
            if ( tl == null ) {
                EvravelDebug.Exception ( new Exception ( "不能开玩笑" ) );
                this.enabled = false;
                return;
            }
            this.CharacterSubmodule = tl;
            SetTimeline ( tl );
        }

		public override EditorUI.TimelineClipUI GetPrefab () {
            return null;
		}

		public override void Refresh ( float offset ) {
            AccessTimelineClipViewUI ()?.UpdateOffset ( offset );
        }

        protected override string GetTimelineDisplayName () {
			return ModuleName;
        }

        protected override void onSetNewtimeline () {
        }

        protected override void UpdateHeightAndLocation () {
        }

        /// <summary>
        /// Renames both the clip view and this object so the hierarchy shows the module.
        /// </summary>
        void setModuleName ( string value ) {
            m_ModuleName = value;
            var clipview = AccessTimelineClipViewUI ();
            if ( clipview ) {
                clipview.name = "[子模块 - " + ModuleName + "]";
            }
            name = "[角色 - " + ModuleName + "]";
        }

		/// <summary>
		/// Both this object and the clip view object are toggled.
		/// </summary>
		public void SetVisible ( bool visible ) {
			this.gameObject.SetActive ( visible );
			timelineClipViewUI.gameObject.SetActive ( visible );
        }
    }
}
