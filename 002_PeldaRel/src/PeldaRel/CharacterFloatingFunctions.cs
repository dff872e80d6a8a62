/*
 * Supplies the floating button menu for one selected character. The constructor builds each button
 * object once; afterwards only their isAvailable flags change. InitPanel must run before the other
 * members: role stays null until then, and only GetFocusStates checks for that. UpdateButtonState
 * probes for a path under the character and stores the hit in lastHit, which the rotate handler
 * reads later. Lock changes reported by the timeline go through OnLockStateChanged to the same
 * lock and unlock handlers as the buttons, so availability is always recomputed the same way.
 */
using UnityEngine;
using PeldaRel.Timelines;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    /// <summary>
    /// 显示面板管理器
    /// </summary>
    internal class CharacterFloatingFunctions : IFloatingButtonDataProvider
    {
        /// <summary>
        /// Set only by InitPanel; every handler acts on this character.
        /// </summary>
        CharacterBehaviour role;
        FloatingButtonData
            edit_path,
            edit_anim,
            edit_dialog,
            lock_obj,unlock_obj,
            delete
            ;

        private FloatingButtonData rotate;

        public CharacterFloatingFunctions()
        {
            edit_path = new FloatingButtonData()
            {
                text = "路径",
                icon = "Path",
                callback = onTouchPathEditor
            };
            edit_anim = new FloatingButtonData()
            {
                text = "动画",
                icon = "Animation",
                callback = onTouchAnimEditor
            };
            edit_dialog = new FloatingButtonData()
            {
                text = "对话",
                icon = "Conversation",
                callback = onTouchDialogEditor
            };

            lock_obj = new FloatingButtonData()
            {
                text = "锁定",
                icon = "Lock",
                callback = onTouchLock
            };
            unlock_obj = new FloatingButtonData()
            {
                text = "解锁",
                icon = "Unlock",
                callback = onTouchUnlock
            };

            delete = new FloatingButtonData()
            {
                text = "删除",
                icon = "Delete",
                callback = onTouchDelete
            };
            rotate = new FloatingButtonData()
            {
                text = "旋转",
                icon = "Rotate",
                callback = onTouchRotate
            };
        }

        /// <summary>
        /// Uses the hit stored by the last UpdateButtonState, not a new probe. If a path was found,
        /// that path's rotation is changed; if none was, a new rotation is created.
        /// </summary>
        private void onTouchRotate()
        {
            if(lastHit != null)
            {
                Editor.RoleRotateModule.MakeChagneRotate(role, lastHit);
            }
            else
            {
                Editor.RoleRotateModule.CreateRotate(role);
            }

        }

        /// <summary>
        /// Recomputed on every read, so the menu follows selection, deletion and popup state
        /// without any notification.
        /// </summary>
        public bool IsFocused => GetFocusStates();

        /// <summary>
        /// The setter ignores the value; the position is always derived from the character.
        /// </summary>
        public Vector2 ScreenPosition { get => getDisplayPosition(); set { } }
        /// <summary>
        /// Set to true by UpdateButtonState each time the flags are recomputed; nothing in this
        /// class resets it.
        /// </summary>
        public bool IsStateChanged { get; set; }

        /// <summary>
        /// The handler is assigned with "=", so it replaces any handler set before instead of
        /// adding to it.
        /// </summary>
        public void InitPanel(CharacterBehaviour role)
        {
            this.role = role;
            role.ReferenceTimeline.OnLockStateChanged = OnLockStateChanged;
            UpdateButtonState();
        }

        /// <summary>
        /// Returns true only when a role is set, selected, not marked as destroyed, and no
        /// foreground popup is open.
        /// </summary>
        private bool GetFocusStates()
        {
            if (role == null)
            {
                return false;
            }
            if (!role.isSelected)
            {
                return false;
            }

            if (role.MarkAsDestroyed)
            {
                return false;
            }

            if (GlobalCanvas.GetForgroundPopUpState())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Anchors on the head position when a canvas exists and otherwise on the transform. The
        /// result is shifted 35 units on the screen Y axis.
        /// </summary>
        private Vector2 getDisplayPosition()
        {
            Vector3 pos = role.transform.position;
            if (role.Canvas)
            {
                pos = role.Canvas.RoleHead.position;
            }
            return Editor.CameraModule.WorldSpaceLocationToScreenPoint(pos) + new Vector2(0, 35);
        }

        /// <summary>
        /// The path found under the character by the last UpdateButtonState, or null if none was
        /// found.
        /// </summary>
        CharacterMotivate lastHit;

        /// <summary>
        /// The path probe decides which editor is offered. No hit enables both path edit and
        /// rotate. A rotate path enables only rotate, and any other path enables only path edit. A
        /// locked role turns off everything except lock and unlock.
        /// </summary>
        public void UpdateButtonState()
        {
            lastHit = role.TransCtrl.TryHit();
            bool isRotateMode = false;

            bool isNewPath = lastHit == null;
            if (!isNewPath)
            {
                isRotateMode = VisionHelper.IsRotatePath(lastHit);
            }
            bool isEditablePath = isNewPath || !isRotateMode;
            bool isRotatablePath = isNewPath || isRotateMode;

            edit_path.isAvailable = !role.Locked && isEditablePath;
            rotate.isAvailable = !role.Locked && isRotatablePath;

            edit_anim.isAvailable = !role.Locked;
            edit_dialog.isAvailable = !role.Locked;
            lock_obj.isAvailable = true;
            unlock_obj.isAvailable = true;

            delete.isAvailable = !role.Locked;

            IsStateChanged = true;
        }

        /// <summary>
        /// A new array is built on each call. A locked role shows only the unlock button, whatever
        /// the availability flags say.
        /// </summary>
        public FloatingButtonData[] GetItems()
        {
            if (role.Locked)
            {
                return new FloatingButtonData[] { unlock_obj };
            }
            return new FloatingButtonData[] { edit_path, rotate, edit_anim, edit_dialog, lock_obj, delete };
        }

        /// <summary>
        /// For its own timeline, it returns early when the flag already matches, which avoids a
        /// redundant refresh; otherwise it goes through the normal lock or unlock path. For any
        /// other timeline it only copies the flag onto that timeline's role, without touching this
        /// menu's buttons.
        /// </summary>
        internal void OnLockStateChanged(TimelineCharacter timeline)
        {
            if(timeline == role.ReferenceTimeline)
            {
                if(role.Locked == timeline.IsLocked)
                {
                    return;
                }
                if (timeline.IsLocked)
                {
                    onTouchLock();
                }
                else
                {
                    onTouchUnlock();
                }
            }
            else
            {
                timeline.Role.Locked = timeline.IsLocked;
            }
        }

        /// <summary>
        /// Starts path editing on the timeline first and clears the editor selection afterwards;
        /// the anim and dialog handlers clear the selection first.
        /// </summary>
        private void onTouchPathEditor()
        {
            role.ReferenceTimeline.pathTimeline.ActiveEdit();
            Editor.Select(null);
        }
        private void onTouchAnimEditor()
        {
            Editor.Select(null);
            role.ReferenceTimeline.animTimeline.ChangeOrCreateMotion();
        }

        private void onTouchDialogEditor()
        {
            Editor.Select(null);
            role.ReferenceTimeline.dialogTimeline.CreateOrSelectDialogs();
        }

        /// <summary>
        /// Recomputes the buttons right away so that the edit actions turn off.
        /// </summary>
        private void onTouchLock()
        {
            role.Locked = true;
            UpdateButtonState();
        }

        private void onTouchUnlock()
        {
            role.Locked = false;
            UpdateButtonState();
        }

        /// <summary>
        /// Removal is left to the editor; role is not cleared here.
        /// </summary>
        private void onTouchDelete()
        {
            Editor.Delete(role);
        }
    }
}
