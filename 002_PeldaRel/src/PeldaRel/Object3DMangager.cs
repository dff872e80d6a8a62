/*
 * Supplies the floating quick-action buttons for a selected 3D scene object. Object3DManager keeps
 * a single Object3DFloatingFunction, and on each ShowQuickOptions call it rebinds that panel to
 * the given object and refreshes button availability. The lock and unlock handlers change the
 * object's Locked flag and refresh again, which switches GetItems between the unlocked button set
 * and the lone unlock button.
 */
using UnityEngine;
using static PeldaRelEditor;
using PeldaRel.Module.Core;
using PeldaRel.UI;
using PeldaRel;
namespace PeldaRel
{
    class Object3DFloatingFunction: IFloatingButtonDataProvider
    {
        public bool IsStateChanged { get; set; }

        /// <summary>
        /// False when no object is bound, when the object is not selected, or when it is marked
        /// destroyed.
        /// </summary>
        public bool IsFocused => object3D != null &&  object3D.isSelected && !object3D.MarkAsDestroyed;

        /// <summary>
        /// Assignments are ignored; the getter projects the object's world position to screen space
        /// and adds 35 to y.
        /// </summary>
        public Vector2 ScreenPosition { get => GetDisplayPostion(); set { } }

        public Object3DFloatingFunction()
        {
            edit_clone = new FloatingButtonData("克隆" ,"Clone", OnTouchClone, true);
            lock_obj = new FloatingButtonData("锁定" , "Lock" , OnTouchLock, true);
            unlock_obj = new FloatingButtonData("解锁", "Unlock"  ,OnTouchUnlock, true);
            delete = new FloatingButtonData("删除" , "Delete", OnTouchDelete, true);
            move = new FloatingButtonData("放置", "Lay", onTouchMove, true);
        }
        private void onTouchMove()
        {
            Editor.SceneRoot.EnableReplace3DFunction(object3D, onDragMoveFinished);
        }

        void onDragMoveFinished()
        {
            EvravelDebug.TipsWarning("Drag move finishged.");
        }

        NormalSceneObject3D object3D;
        FloatingButtonData edit_clone , lock_obj ,unlock_obj, delete , move;

        public FloatingButtonData[] GetItems()
        {
            // Reads object3D without a null check, so Update must have bound an object first; a
            // locked object offers only the unlock button.
            if (object3D.Locked)
            {
                return new FloatingButtonData[] { unlock_obj };
            }
            else
            {
                return new FloatingButtonData[] { edit_clone, move, lock_obj, delete };

            }
        }

        Vector2 GetDisplayPostion()
        {
            var p = object3D.transform.position;
            return Editor.CameraModule.WorldSpaceLocationToScreenPoint(p) + new Vector2(0, 35);
        }

        void OnTouchClone()
        {
             Editor.SendCopy();
             Editor.SendPaste();
        }

        void OnTouchLock()
        { 
            object3D.Locked = true;
            UpdateButtonState();
        }

        void OnTouchUnlock()
        {
            object3D.Locked = false;
            UpdateButtonState();
        }

        void OnTouchDelete()
        {
            Editor.Delete(object3D);
        }

        public void Update(NormalSceneObject3D object3D)
        {
            this.object3D = object3D;
        }

        /// <summary>
        /// Lock and unlock always stay available, while move, clone and delete follow !Locked;
        /// IsStateChanged is set to true on each call.
        /// </summary>
        public void UpdateButtonState()
        { 
            move.isAvailable = !object3D.Locked;
            lock_obj.isAvailable = unlock_obj.isAvailable = true;
            edit_clone.isAvailable = delete.isAvailable = !object3D.Locked;
            IsStateChanged = true;
        }

    }



    class Object3DManager : EditorModule
    {
      
        Object3DFloatingFunction object3DFloatPanel;
        public IFloatingButtonDataProvider ShowQuickOptions(NormalSceneObject3D object3D)
        {
            // The panel is created once, on first use, and reused for every object after that.
            if (object3DFloatPanel == null)
            {
                object3DFloatPanel = new Object3DFloatingFunction();
            }
            object3DFloatPanel.Update(object3D);
            object3DFloatPanel.UpdateButtonState();
            return object3DFloatPanel;
        }
    }
}
