/*
 * Lets the user pick a spot for a transform with the pointer. SetEnable turns off the object's
 * colliders and activates the module, and UpdateModule then moves the object to the hit point
 * under the cursor each frame. The next left or right press ends placement: it deactivates the
 * module, runs the quit callback, drops the target and turns the colliders back on. A cursor tip
 * is shown while the module is active.
 */
using System;
using UnityEngine;
using PeldaRel.Module.Core;
namespace PeldaRel.EditorScene
{
    /// <summary>
    /// 放置器 - 用于放置一个物体到场景中
    /// </summary>
    internal class PointerClickDeployer : EditorModule
    {
        Transform target;
        Collider[] colliders;
        Action callback;
        /// <summary>
        /// Lifts the object 0.1 units above the hit point.
        /// </summary>
        Vector3 offset = Vector3.up * 0.1f;

        public override void UpdateModule()
        {
            if ((bool)target && VisionMaskGraphic3D.pointerStay)
            {
                var viewportRay = PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay;
                SceneInteractModule interactable = PeldaRelEditor.Editor.Interactable;
                RaycastHit hit;
                // Scene hits ignore the target itself, with the ground within 20 units as
                // fallback; if both miss, the object stays put.
                if (PeldaRelEditor.Editor.CameraModule.RunHitTestByCursorScience(out hit, new Transform[] { target }))
                {
                    target.transform.position = hit.point;
                    target.transform.position += offset;
                }

                /* 地表射线检测 */
                else if (interactable.HitTestGround(viewportRay, out hit, 20f))
                {
                    target.transform.position = hit.point ;
                    target.transform.position += offset;
                }
            }
            // A left or right press ends placement, after this frame's position update.
            if (UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
            {
                SetModuleActive(false);
                if (callback != null)
                {
                    Program.SafeRun(callback, "安全运行的时候发生了错误");
                }
                target = null;
                callback = null;
                if (this.colliders != null && this.colliders.Length > 0)
                {
                    foreach (var c in colliders)
                    {
                        c.enabled = true;
                    }
                }
            }
        }


        const string tips_item_name = "replaceitem";
        
        protected override void onActived()
        {
            base.onActived();
            PeldaRel.UI.GlobalCanvas.CursorGraphic.SetActive(tips_item_name);
        }

        protected override void onDeactived()
        {
            base.onDeactived();
            PeldaRel.UI.GlobalCanvas.CursorGraphic.SetDeActive(tips_item_name);
        }
        internal void SetEnable(Transform target, Action onQuit)
        {
            this.target = target;
            // Colliders are turned off so they do not block the cursor raycast while the object
            // follows it; UpdateModule turns them back on.
            this.colliders = target.GetComponentsInChildren<Collider>();
            if (this.colliders != null && this.colliders.Length > 0)
            {
                foreach (var c in colliders)
                {
                    c.enabled = false;
                }
            }
            // Uses Unity's object-to-bool conversion, so the module activates only for a live
            // target.
            SetModuleActive(target);
            callback = onQuit;
        }
    }
}
