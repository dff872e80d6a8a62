/*
 * Estimates each monitor's display scale factor by asking Win32 for the current mode's pixel width
 * and dividing it by the width Windows Forms reports for that screen. The per-screen extension
 * method does the work, and the debug helper applies it to every screen.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;

namespace Common.Features
{
    public static class WindowsHelper
    {
        #region WIN32 APIs
        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings
      (string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);
        #endregion WIN32 APIs

        #region Windows functions
        /// <summary>
        /// Results follow the order of Screen.AllScreens, one rounded scale per screen.
        /// </summary>
        internal static decimal[] Debug_LocalMonitorsScale()
        {
            var monitors = System.Windows.Forms.Screen.AllScreens;
            var size = monitors.Length;
            var scales = new decimal[size];
            for (int i = 0; i < size; i++)
            {
                scales[i] = monitors[i].GetDisplayScaler();
            }
            return scales;
        }
        public static decimal GetDisplayScaler(this System.Windows.Forms.Screen screen)
        {
            DEVMODE devMode = new DEVMODE();
            // Win32 reads dmSize to know which DEVMODE layout to fill, so it must be set before
            // the call.
            devMode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            // A mode number of -1 requests the current settings rather than an indexed mode.
            EnumDisplaySettings(screen.DeviceName, -1, ref devMode);
            Debug.LogWarning($"{devMode.dmPelsWidth} / {screen.Bounds.Width}");
            // For example, 2560 / 1707 is about 1.4997, which rounds to 1.50. A zero bounds width
            // makes decimal.Divide throw.
            return Math.Round(
                decimal.Divide(devMode.dmPelsWidth,
              screen.Bounds.Width)
                , 2);
        }
        #endregion Windows functions
    }
}
