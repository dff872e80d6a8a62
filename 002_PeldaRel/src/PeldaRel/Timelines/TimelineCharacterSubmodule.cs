/*
 * Generic timeline for one kind of character clip data T, stored in the character's reference
 * file. Each stored range becomes a SubmoduleDataClip. New ranges are only created at times that
 * no existing range covers, and deletes remove the item from the stored list and clear the
 * selection. A hidden clip-view template is built lazily per timeline, and the class also supplies
 * a right-click menu and a suggested free time for the add button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PeldaRel;
using PeldaRel.EditorUI;
using PeldaRel.UI;

namespace PeldaRel.Timelines {
    /// <summary>
    /// 角色时间轴子模块的时间轴, 这个时间轴不直接显示, 交由父级显示它.
    /// </summary>
    public class TimelineCharacterSubmodule<T> : Timeline<T>, IMenuDataProvider, AddableBehaviour where T : CharacterClipRange, new() {
        public class SubmoduleDataClip : TimelineClip<T> {
            protected override void onSetNewValue () {
                EvravelDebug.TipsWarning ( "ON SET NEW VALUE (DATA) " + typeof ( T ).Name );
            }
			public override void ReloadData () {

			}
        }

        public override string ContentType => "TimelineCharacterSubmodule";
        private TimelineCharacterSubmoduleClipUI prefab;
        protected float marktime;
        protected float preferAddItemTime = 0;
        //处理addablebehaviour
        public List <CharacterClipRange> List => Role?.ReferenceFile?.GetContents<T> ();

        /// <summary>
        /// Set once in the constructor before TryUpdateViewVirtual runs, since List reads through
        /// it.
        /// </summary>
        public CharacterBehaviour Role { get; }

		float AddableBehaviour.Time =>  GetAvaliableTime ();
        private int lastVeryId = 0;

        public TimelineCharacterSubmodule (CharacterBehaviour role) {
            Name = "timeline-角色" + typeof ( T ).Name;
            Role = role;
            TryUpdateViewVirtual ();
        }

        public override EditorUI.TimelineClipUI GetPrefab () {
			
			return GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI> ();
		}

        /// <summary>
        /// marktime keeps the pointer time from when the menu was built; both entries are disabled
        /// labels.
        /// </summary>
        public virtual IEnumerable<popupmenudata> GetMenu () {
            marktime = Player.PointerRepresentTime;
            return new popupmenudata[] {
                new popupmenudata { txt = "编辑 - 角色", disabled = true },
                new popupmenudata { txt = "开始:" + marktime.ToString ( "F" ) + "S", disabled = true },
            };
        }

        /// <summary>
        /// A null result from CreateAnClipWith means creation was refused, and nothing is added or
        /// redrawn.
        /// </summary>
        protected virtual void createItemOn ( float time, float preferDuration = 1 ) {
            var item = CreateAnClipWith ( time, preferDuration );
            if ( item != null ) {
				List.Add ( item );
				UpdateVirtualView ();
            }
        }
        /// <summary>
        /// 创建一个clip, 如果返回null, 将会终止操作, 并创建错误
        /// </summary>
        protected virtual T CreateAnClipWith ( float time, float preferDuration = 1 ) {
            float left;
            float right;
            // A non-null result from Test means time already lies inside a range: a message box is
            // shown and null is returned. Test also fills left and right, which bound the new
            // range.
            if ( ClipRangeHelper.Test ( List, time, out left, out right ) != null ) {
                UI.GlobalCanvas.MessageBox ( $"时间点{time}已经存在内容了, 无法继续创建新的内容" );
                return default ( T );
            }

            // The requested range runs from time to time + preferDuration; for example, time 2
            // with the default duration 1 gives 2 to 3. adjust fits this against left to right
            // before Complete sees the item.
            var RANGE = new RangeF ();
            RANGE.Min = time;
            RANGE.Max = time + preferDuration;

            var ranges = ClipRangeHelper.adjust ( new RangeF { Min = left, Max = right }, RANGE );

            var item = new T ();
            item.start = ranges.Min;
            item.end = ranges.Max;
            Complete ( item );
            return item;
        }

        protected virtual void Complete ( T clip ) {

        }

        protected override void DeleteSource ( T data ) {
            if ( List != null ) {
                List.Remove ( data );
            } else {
                EvravelDebug.LogError ( "角色没有该模块, 元素删除失败." );
			}
        }

        /// <summary>
        /// Items that are not of type T become null entries after the as cast.
        /// </summary>
        protected override List<T> ListSource () {
            return List?.ConvertAll ( clip => clip as T );
        }

        protected override TimelineClip <T> CreateFrom ( T item ) {
            return CreateFrom<SubmoduleDataClip>(item);
        }

		protected TA CreateFrom<TA> ( T item ) where TA : TimelineClip<T>,new() {
            var ta = new TA ();
            ta.value = item;
            ta.StartTime = item.start;
            ta.EndTime = item.end;
            ta.Parent = this;
            ta.ClipName = Role.name + " SUB";
            return ta;
        }

        protected ISelectableObject MakeSelect ( T obj ) {
            return new MakeDataSelect ( obj, this );
        }

        /// <summary>
        /// Adapter that lets the editor's selection act on a bare data item by forwarding delete,
        /// select and deselect to the owning module.
        /// </summary>
        private class MakeDataSelect : ISelectableObject {
            private T obj;
            TimelineCharacterSubmodule<T> module;

            public MakeDataSelect ( T obj, TimelineCharacterSubmodule<T> timelineCharacterSubmodule ) {
                this.obj = obj;
                this.module = timelineCharacterSubmodule;
            }

            public void DoDelete () {
                module.Delete ( obj );
            }

            public void OnDeselected () {
                module.OnDeselected ( obj );
            }

            public void OnSelected () {
                module.OnSelected ( obj );
            }
        } 

        /// <summary>
        /// The selection is cleared even when List is null and nothing was removed.
        /// </summary>
        protected virtual void Delete (T value) {
            if ( List != null ) {
                List.Remove ( value );
            } else {
                EvravelDebug.LogError ( "无法删除此对象" );
            }
			PeldaRelEditor.Editor.Selection.Select ( null );
        }
        protected virtual void OnDeselected (T value) {
            EvravelDebug.NotImplementedException ();
        }

		protected virtual void OnSelected (T value) {
            PeldaRelEditor.Editor.TimelineCenter.ShowProperties ( value );
        }

        /// <summary>
        /// Built once and cached; Unity's null check rebuilds a template that has been destroyed.
        /// It is named and typed char_sub_ plus T's name, parented to the timeline GUI rect and
        /// kept inactive.
        /// </summary>
        protected virtual TClip GetRoleSubmodulePrefab<TClip> () where TClip : TimelineCharacterSubmoduleClipUI {
			if ( !prefab ) {
				var layout = PeldaRelEditor.Editor.TimelineGUI.Rect;

                var contenttype = "char_sub_" + typeof ( T ).Name;
                prefab = GenericTimelineClipUI.Create<TClip> ( layout, contenttype );
                prefab.SetContentType ( contenttype );
				prefab.name = contenttype;
				prefab.gameObject.SetActive ( false );
            }
			return prefab as TClip;
		}

        protected virtual bool ShouldCreateAddButton {
			get {
				return UserInputUtility.MousePosition.y < PeldaRelEditor.Editor.UI.BottomPanelHeigh;
			}
		}

        /// <summary>
        /// Returns 99999 unless the pointer is below the bottom panel height. The cache key ORs the
        /// tenth-second tick with the clip count; for example, Time.time 1.23 and 3 clips give 12 |
        /// 3 = 15. TestCreatePoint runs again only when the key changes.
        /// </summary>
        protected virtual float GetAvaliableTime () {
            if ( ShouldCreateAddButton == false ) {
                return 99999;
            }
            var list = List;
            var count = 0;
            if ( list != null ) count = list.Count;
            var current = ( int ) ( Time.time * 10 ) | count;
            if ( current != this.lastVeryId ) {
                lastVeryId = current;
                //获取一个比较合适的路点
                preferAddItemTime = ClipRangeHelper.TestCreatePoint ( list, 0.2f );
            }
            return this.preferAddItemTime;
        }
        public virtual void AddButtonClick () {
            EvravelDebug.LogError ( "创建一个时间轴片段内容" );
		}
	}
}
