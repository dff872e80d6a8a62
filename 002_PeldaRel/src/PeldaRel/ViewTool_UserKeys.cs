/*
 * Handles the focus key as a view tool. Each readiness poll checks for F through the current view
 * input and, when it is pressed, moves the proxy transform so the view frames the selected
 * ExposeToEditor object. The static helpers act on the most recently constructed instance and do
 * nothing if none exists.
 */
using UnityEngine;
using PeldaRel.Module;
using UnityEngine.EventSystems;
using PeldaRel;
using PeldaRel.Module.Core;

namespace PeldaRel
{
    public class ViewTool_UserKeys : IViewTool
    {
        static ViewTool_UserKeys lastInstantiate;
        Transform vctmb;
        internal PeldaRel.Module.EditorSceneAxisSpeedProvider custom_speedProvider;

        KeyCode FocusKey = KeyCode.F;


        public ViewTool_UserKeys(Transform vctm)
        {

            this.vctmb = vctm;
            lastInstantiate = this;
        }


        public void Begin(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }

        public void End(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }

        public bool isFinished()
        {
            EvravelDebug.NotImplementedException();
            return false;
        }

        public bool isReadyStart()
        {
            if (CanFocusGameobject())
            {
                FocusCurrentSelectedOjbect(vctmb);
            }
            // Always reports not ready, so this tool never becomes the active tool; its work
            // happens inside this poll, which ViewBehaviour reaches only when no tool is active
            // and no earlier tool is ready.
            return false;
        }

        void FocusCurrentSelectedOjbect(Transform vctmb)
        {

            var selected = PeldaRelEditor.Editor?.Selection?.activeGameObject?.GetComponent<ExposeToEditor>();

            if (selected)
            {
                SetFocusTarget(vctmb, selected);
            }
        }

        void SetFocusTarget(Transform vctmb, ExposeToEditor selected)
        {
            var bounds = selected.CalculateBounds(0.01f);
            SetFocusTarget(vctmb, selected.transform, bounds);
        }

        private void SetFocusTarget(Transform vctmb, Transform selected, Bounds bounds)
        {
            var size = bounds.size;
            var scale = selected.transform.lossyScale;
            // The largest scaled extent sets the framing size; values above 300 are halved until
            // they fit, so 1000 becomes 500 and then 250.
            float alignSize = Mathf.Max(size.x * scale.x, size.y * scale.y, size.z * scale.z);
            while (alignSize > 300)
            {
                alignSize /= 2f;
            }
            EvravelDebug.Tips(string.Format("Align Size :{0}", alignSize));
            var v3 = vctmb.transform.forward;
            // Backs off twice the size along the current view direction and then aims at the
            // centre, so a size of 4 puts the camera 8 units from the bounds centre.
            vctmb.transform.position = bounds.center - (v3 * (alignSize * 2));
            vctmb.transform.LookAt(bounds.center);
        }

        private bool CanFocusGameobject()
        {
            return ViewController.Input.GetDown(FocusKey);
        }

        public void Update(Transform vctmb)
        {
            EvravelDebug.NotImplementedException();
        }

        public static void SendFocus() {
            lastInstantiate?.FocusCurrentSelectedOjbect(lastInstantiate?.vctmb);
        }

        public static void SetFocusTarget(Transform transform) {

            var bounds = ExposeToEditor.CalculateBounds(transform.gameObject, 0.1f);

            lastInstantiate?.SetFocusTarget(lastInstantiate?.vctmb, transform, bounds);
        }

        public static void SetFocusTarget(ExposeToEditor target)
        {
            lastInstantiate?.SetFocusTarget(lastInstantiate?.vctmb, target);
        }
    }
}
