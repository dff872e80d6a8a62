/*
 * Defines hooks that receive a UGUIScaler on start, on enable and on each update. It offers a
 * policy that does nothing and a generic policy that picks the canvas scaling mode once, in Start.
 * The generic policy reads the monitor's vertical resolution and stores a scale factor in a static
 * field shared by every instance. It then sets the scaler to constant pixel size or to scaling
 * against a 2560x1440 reference. It also declares two user32 imports and a matching rectangle
 * struct.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityGUIFramework.Core
{
    public abstract class CanvasScalePolicy
    {
        /// <summary>
        /// Each read builds a new instance, so two reads never return the same object.
        /// </summary>
        public static CanvasScalePolicy Empty
        {
            get
            {
                return new EmptyCanvasScalePolicy();
            }
        }

        public static CanvasScalePolicy Default
        {
            get
            {
                return new CanvasScalePolicyGeneric();
            }
        }

        public abstract void Update(UGUIScaler uGUIScaler);
        public abstract void Start(UGUIScaler uGUIScaler);

        public abstract void OnEnable(UGUIScaler uGUIScaler);


        class EmptyCanvasScalePolicy : CanvasScalePolicy
        {
            public override void OnEnable(UGUIScaler uGUIScaler)
            {

            }

            public override void Start(UGUIScaler uGUIScaler)
            {

            }

            public override void Update(UGUIScaler uGUIScaler)
            {

            }
        }
    }

    class CanvasScalePolicyGeneric : CanvasScalePolicy
    {
        /// <summary>
        /// Static, so one value is shared by all instances; Start only ever sets it to 1.5.
        /// </summary>
        public static float CurrentScale = 1f;

        public override void OnEnable(UGUIScaler uGUIScaler)
        {

        }

        public override void Start(UGUIScaler uGUIScaler)
        {
            // Screen.currentResolution is the display's resolution, not the window's. A 2160-high
            // monitor gives 1.5 and scaling with screen size, while a 1080-high one leaves 1 and
            // constant pixel size.
            if (Screen.currentResolution.height > 1450)
            {
                CurrentScale = 1.5f;
            }
            if (CurrentScale == 1)
            {
                uGUIScaler.Scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            }
            else
            {
                uGUIScaler.Scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                uGUIScaler.Scaler.referenceResolution = new Vector2(2560, 1440);
            }
        }

        public override void Update(UGUIScaler uGUIScaler)
        {

        }

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out Rectangle rect);

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        public struct Rectangle
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
    }
}
