/*
 * Abstract base for an editable clip view on the editor timeline. Subclasses supply the clip
 * range, its properties and deletion. This class defers dirty handling to Update, reacts to a
 * right-click while hovered, activates and hides the view for pooling, and writes the edited
 * rectangle back to the clip. Recycle ends any edit on this clip before hiding it.
 */
using PeldaRel.Timelines;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel;

namespace PeldaRel.EditorUI {
    public abstract class TimelineEditorable_Clip : Timeline_Clip {
        public abstract ClipRange Clip { get; }
        private bool isDirty;
        private float doubleClickCheckTime;
        public System.Action OnBeginEdit { get; protected set; }
        public virtual bool CanResize => true;

        /// <summary>
        /// Write-only: sets just the horizontal size of the RectTransform and keeps its height.
        /// </summary>
        public float Width {
            set {
                var size = Rect.sizeDelta;
                size.x = value;
                Rect.sizeDelta = size;
            }
        }

        public abstract ExIProperty[] GetProperties ();

        public abstract void Delete ();

        /// <summary>
        /// Only raises a flag; Update later calls ClearDirty once, so several SetDirty calls within
        /// one frame collapse into a single ClearDirty.
        /// </summary>
        public virtual void SetDirty () {
            isDirty = true;
        }

        public virtual string PannelIdentity {
            get {
                return string.Format ( "_{0}_{1}_{2}", Clip?.ObjectID, Clip.TimelineID, name );
            }
        }

        /// <summary>
        /// True only when the editor's active selection is this very instance, compared by
        /// reference.
        /// </summary>
        public bool IsCurrentEdit {
            get {
                return ContentEditor.Singleton.Selection.CurrentActive == this;
            }
        }

        /// <summary>
        /// The flag is cleared before ClearDirty runs, so a SetDirty made inside ClearDirty is
        /// handled on the next frame.
        /// </summary>
        protected virtual void Update () {
            if ( isDirty ) {
                isDirty = false;
                ClearDirty ();
            }
            if ( UserInputUtility.RightClick && State.isHovered ) {
                onHoveredRightClick ();
            }
        }

        protected virtual void onHoveredRightClick () {
            EditorLog ( name + "-onHoveredRightClick" );
        }

        protected virtual void ClearDirty () {

        }

        public virtual void Prepare () {
            gameObject.SetActive ( true );
        }

        /// <summary>
        /// Ends the editor's edit first when this clip is the one being edited, so the selection
        /// does not keep pointing at a hidden, pooled clip.
        /// </summary>
        public virtual void Recycle () {
            if ( IsCurrentEdit ) {
                ContentEditor.Singleton.UnEdit ();
            }
            gameObject.SetActive ( false );
        }

        /// <summary>
        /// Both reference bounds return 0 here, and EditorEndEdit copies them straight into the
        /// clip, so a subclass that does not override them sets the clip to start and end at 0.
        /// </summary>
        protected virtual float GetRectReferenceStart () {
            return 0;
        }

        protected virtual float GetRectReferenceEnd () {
            return 0;
        }

        public virtual void EditorEndEdit () {
            var start = GetRectReferenceStart ();
            var end = GetRectReferenceEnd ();
            Clip.start = start;
            Clip.end = end;
        }

        public virtual void onUnEdit () {
            EvravelDebug.Log ( "结束编辑的时候调用一下此方法" );
        }

        protected virtual void SetClip ( ClipRange clip ) {
            EvravelDebug.LogError ( "设置片段的时候调用一下次方法" );
        }

        void SetClip ( float start, float end ) {
            EvravelDebug.LogError ( "????" );
        }

        public virtual void OnDoubleClick () {
            EditorLog ( "OnDoubleClick" );
        }

        public virtual void OnPointerClick () {
            clickCheck ();
        }

        internal virtual void SendButtonLeftClick () {
            clickCheck ();
        }

        void clickCheck () {
            EvravelDebug.LogError ( "click check" );
        }

        protected override void onClick () {
        }

        protected static void EditorLog ( object log = null ) {
            EvravelDebug.Log ( log?.ToString () );
        }
        #region  以下提供子类实现的方法

        protected virtual void onDoubleClick () {
            EditorLog ( "onDoubleClick" );
        }

        public virtual void OnSelectedClick () {
            EditorLog ( "OnSelectedClick" );
        }

        public virtual void OnSelectedDoubleClick () {
            EditorLog ( "OnSelectedDoubleClick" );
        }

        public virtual void OnPropertiesPanelActive () {
            EditorLog ( "OnPropertiesPanelActive" );
        }

        public virtual void OnPropertiesPanelDeactive () {
            EditorLog ( "OnPropertiesPanelDeactive" );
        }

        #endregion
    }

}
