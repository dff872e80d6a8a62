/*
 * Editor module that places a canvas layer by following the mouse. Each update casts a ray from
 * the scene view and puts the held object on the hit surface. Mouse button 1 swaps the placement
 * mode, and the wheel scales the object. The object is dropped on a click or on release. Replace
 * or Deploy hands in the object and activates the module. OnReleaseSource deactivates it, turns
 * back on the colliders switched off so the ray could pass through the object, and runs the
 * first-creation hooks.
 */
using UnityEngine;
using PeldaRel.Module.Core;
using PeldaRel.UI;

namespace PeldaRel.EditorScene
{
    public class CanvasLayerDeployerEditor : EditorModule
    {
        /// <summary>
        /// Each scale step multiplies or divides scalebase by this factor.
        /// </summary>
        const float scalerStep = 1.15f;

        /// <summary>
        /// Wheel input builds up in scalemonitor, and each 0.5 of it is one step. A wheel value of
        /// -1.2 gives 1.2, which makes two steps (1.2→0.7→0.2), so scalebase goes 1→1.15→1.3225.
        /// </summary>
        float scaleThreshold = 0.5f;
        float scalebase = 1;
        float scalemonitor;
        ICanvasLayer activeSource;
        bool listenMouseRelease;
        PlaceKeyword activeKeyword;

        System.Collections.Generic.List<Collider> milColliders = new System.Collections.Generic.List<Collider>();

        public bool Working => Actived;

        public override void UpdateModule()
        {
            Update();
        }

        private void Update()
        {
            // Does nothing unless the pointer is over the 3D view.
            if (!VisionMaskGraphic3D.pointerStay) return;

            var item = activeSource.transform;
            if (Physics.Raycast(PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay, out var hit))
            {
                switch (activeKeyword)
                {
                    case PlaceKeyword.Unknow:
                        break;
                    case PlaceKeyword.Normal:
                        RaycastPlaceMag(item, hit);
                        break;
                    case PlaceKeyword.Stand:
                        RaycastPlaceStand(item, hit);
                        break;
                }
            }
            // Stops raycast selection for a while so the placement clicks do not also select scene
            // objects.
            VAEditor.StopRaycastSelectForAwhile();

            // Button 1 toggles between Normal and Stand; Unknow stays unchanged.
            if (UserInputUtility.GetDown(1)) //2次切换方向
            {
                switch (activeKeyword)
                {
                    case PlaceKeyword.Normal:
                        activeKeyword = PlaceKeyword.Stand;
                        break;
                    case PlaceKeyword.Stand:
                        activeKeyword = PlaceKeyword.Normal;
                        break;
                }
                Debug.Log("active keyword chagned.");
            }

            // Release is checked before scaling, so the drop frame does not change the scale.
            if (CanDeplayCanvasLayer())
            {
                OnReleaseSource();
                return;
            }
            // The wheel value is subtracted, so negative wheel input enlarges the object.
            scalemonitor -= UserInputUtility.GetMouseWheel();


            while (scalemonitor > scaleThreshold)
            {
                scalemonitor -= scaleThreshold;
                scalebase *= scalerStep;
            }

            while (scalemonitor < - scaleThreshold)
            {
                scalemonitor += scaleThreshold;
                scalebase /= scalerStep;
            }
            // Moves 32.5% of the way to the target scale each frame, which smooths the steps.
            item.localScale = Vector3.Lerp(item.localScale, Vector3.one * scalebase, 0.325f);
        }

        /// <summary>
        /// Combines the bounds of all child renderers and lifts the object by half their height. It
        /// is also pushed out along the surface normal by scalebase. Its rotation keeps only the
        /// camera's yaw, so it stands upright facing the view direction.
        /// </summary>
        private void RaycastPlaceStand(Transform trans, RaycastHit hitinfo)
        {
            var offsetHeigth = Vector3.zero;
            var vrenderers = trans.GetComponentsInChildren<Renderer>();
            if (vrenderers.Length != 0)
            {
                var bound = vrenderers[0].bounds;
                for (int i = 1; i < vrenderers.Length; i++)
                {
                    bound.Encapsulate(vrenderers[i].bounds);
                }
                offsetHeigth = bound.extents.y * Vector3.up;
            }
            var cam = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            trans.position = hitinfo.point + hitinfo.normal * scalebase + offsetHeigth;
            trans.rotation = cam.transform.rotation;
            var screenEuler = trans.localEulerAngles;
            screenEuler.z = 0;
            screenEuler.x = 0;
            trans.localEulerAngles = screenEuler;
        }

        private void RaycastPlaceMag(Transform trans, RaycastHit hitInfo)
        {
            // Offsets the object along the normal by scalebase and turns it to look back at the
            // hit point.
            trans.position = hitInfo.point + hitInfo.normal * scalebase;
            trans.LookAt(hitInfo.point);
        }


        private bool CanDeplayCanvasLayer()
        {
            // In release mode it drops when button 0 goes up or is not held; otherwise it drops on
            // a click.
            if (listenMouseRelease) return UserInputUtility.GetUp(0) || !UserInputUtility.Get(0);
            return UserInputUtility.Click;
        }

        private void OnReleaseSource()
        {
            SetModuleActive(false);
            ReEnableColliders();

            // Creation hooks run only for items not yet checked.
            if (!activeSource.ItemChecked)
            {
                activeSource.PrecheckComponents();
                activeSource.OnCreateNew();
                activeSource.OnCanvasCreateFinished();
            }

            activeSource = null;
        }

        private void DisableActiveSourceColliders()
        {
            // Colliders are disabled and remembered so the placement ray passes through the held
            // object.
            var col = activeSource.GetComponentsInChildren<Collider>();
            milColliders.Clear();
            var length = col.Length;
            if (length > 0)
            {
                milColliders.AddRange(col);
                for (int i = 0; i < length; i++)
                {
                    col[i].enabled = false;
                }
            }
        }

        private void ReEnableColliders()
        {
            for (int i = 0, length = milColliders.Count; i < length; i++)
            {
                milColliders[i].enabled = true;
            }
            milColliders.Clear();
        }

        /// <summary>
        /// Defaults to Normal mode with drop on release. The label counts the ICanvasLayer objects
        /// in the scene plus one, so two existing gives "#3".
        /// </summary>
        public void Replace(ICanvasLayer prefab, PlaceKeyword keyword = PlaceKeyword.Normal, bool mouseReleaseDeploy = true)
        {
            activeSource = prefab;
            DisableActiveSourceColliders();
            SetModuleActive(true);
            activeSource.name = $"画布 #{GetCounterString()}";
            GlobalCanvas.CursorGraphic.SetActive("");
            listenMouseRelease = mouseReleaseDeploy;
            activeKeyword = keyword;
        }

        private object GetCounterString()
        {
            return Object.FindObjectsOfType<ICanvasLayer>().Length + 1;
        }

        /// <summary>
        /// Any object already held is destroyed first. listenMouseRelease is set after Replace so
        /// that placement ends on a click instead.
        /// </summary>
        public void Deploy(ICanvasLayer prefab)
        {
            //移除掉原有的画布
            if (activeSource != null)
            {
                Object.Destroy(activeSource.gameObject);
            }
            activeSource = prefab;
            Replace(activeSource);
            //控制反转.
            listenMouseRelease = false; 
        }

    }


}
