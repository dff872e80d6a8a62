/*
 * Keeps a canvas scaler's scaleFactor equal to a chosen scale. The constructor picks 1.5 when the
 * window is wider than 2560 (3840 gives 1.5) and 1 otherwise, and SetScale overrides it. Run
 * applies any difference and is called on enable, on start and on every update.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel
{
    class UIPolicy : CanvasScalePolicy
    {

        private float customScale;

        public UIPolicy()
        {
            if (AM3D.program.WmdMgr.size.x > 2560)
            {
                customScale = 1.5f;
            }
            else
            {
                customScale = 1f;
            }
        }

        public override void OnEnable(UGUIScaler uGUIScaler)
        {
            run(uGUIScaler);
        }

        void run(UGUIScaler uGUIScaler)
        {
            if (uGUIScaler?.Scaler == null)
            {
                return;
            }

            if (AM3D.program?.WmdMgr == null)
            {
                return;
            }
            var scaler = uGUIScaler.Scaler;
            if (customScale != scaler.scaleFactor)
            {
                // An inactive scaler is skipped, and because run repeats every update the scale is
                // applied once the scaler becomes active; after that the factor equals customScale
                // and nothing more happens.
                if (scaler.gameObject.activeInHierarchy)
                {
                    CoroutineProcessor.Begin(syncChildrenScaleInNextFrame(scaler, customScale), true, "更新UIScale");
                    FPSDisplayer.UIScale = uGUIScaler.Scaler.scaleFactor;
                    EvravelDebug.Log(string.Format("UI元素比例：{0} - {1}", customScale, scaler.name), "#0F0");
                }
            }
        }

        public void SetScale(float scale)
        {
            this.customScale = scale;
        }

        /// <summary>
        /// Sets the factor and forces a canvas rebuild immediately, then waits for the end of the
        /// frame.
        /// </summary>
        IEnumerator syncChildrenScaleInNextFrame(CanvasScaler scaler, float scale) {
            void refreshlayout()
            {
                scaler.scaleFactor = scale;
                Canvas.ForceUpdateCanvases();
            }
            refreshlayout();
            yield return new WaitForEndOfFrame();
        }

        public override void Start(UGUIScaler uGUIScaler)
        {
            run(uGUIScaler);
        }

        public override void Update(UGUIScaler uGUIScaler)
        {
            run(uGUIScaler);
        }

    }
}
