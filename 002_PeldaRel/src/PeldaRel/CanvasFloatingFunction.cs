/*
 * Supplies the floating quick-action buttons shown over one selected canvas. Update sets the
 * target canvas, which every other member except IsFocused dereferences, so it must be called
 * first. GetItems offers only unlock for a locked canvas, and edit, lock and delete otherwise.
 * Lock and unlock flip the canvas flag and call UpdateButtonState, which sets IsStateChanged.
 */
using UnityEngine;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    internal class CanvasFloatingFunction : IFloatingButtonDataProvider
    {
        private CanvasLayerBehaviour canvas;
        private FloatingButtonData edit_obj;
        private FloatingButtonData lock_obj;
        private FloatingButtonData unlock_obj;
        private FloatingButtonData delete;

        public bool IsStateChanged { get; set; }
        public bool IsFocused {
            get {
                bool isvalid = canvas != null && !canvas.MarkAsDestroyed;
                // Focused only while the canvas exists, is not flagged for destruction, and is
                // selected.
                return isvalid && canvas.isSelected;
            }
        }

        public Vector2 ScreenPosition {
            get => GetDisplayPosition();
            // The setter ignores values; the position always tracks the canvas.
            set { }
        }

        public CanvasFloatingFunction() {
            edit_obj = new FloatingButtonData("编辑", "Animation", OnTouchEdit,true);
            lock_obj = new FloatingButtonData("锁定", "Lock", OnTouchLock, true);
            unlock_obj = new FloatingButtonData("解锁", "Unlock", OnTouchUnlock, true);
            delete = new FloatingButtonData("删除", "Delete", OnTouchDelete, true);
        }

        private Vector2 GetDisplayPosition() {
            var worldpos = canvas.transform.position;
            // The canvas world position is projected to screen space and then raised by 200 units
            // on the y axis.
            return Editor.CameraModule.WorldSpaceLocationToScreenPoint(worldpos) + new Vector2(0, 200);
        }
        public FloatingButtonData[] GetItems() {
            if (canvas.Locked) {
                return new[] {unlock_obj};
            }
            else {
                return new[] {edit_obj, lock_obj, delete};
            }
        }

        private void OnTouchEdit() {
            Editor.ActiveEditor(Editor.CanvasEditor);
            Editor.CanvasModule.ActiveCanvasEditor(canvas);
        }
        private void OnTouchLock()
        {
            canvas.Locked = true;
            UpdateButtonState();
        }
        private void OnTouchUnlock()
        {
            canvas.Locked = false;
            UpdateButtonState();
        }
        private void OnTouchDelete()
        {
            Editor.Delete(canvas);
        }

        public void Update(CanvasLayerBehaviour canvas) {
            this.canvas = canvas;
        }

        public void UpdateButtonState() {
            lock_obj.isAvailable = unlock_obj.isAvailable = true;
            // Edit and delete are disabled while the canvas is locked; lock and unlock are always
            // marked available.
            edit_obj.isAvailable = delete.isAvailable = !canvas.Locked;
            IsStateChanged = true;
        }
    }
}
