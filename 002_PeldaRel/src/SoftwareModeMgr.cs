using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The editor's power modes (frame caps) and its clipboard of copied objects.
/// </summary>
public class SoftwareModeMgr
{
    private static SoftwareModeMgr instance;
    public static SoftwareModeMgr Instance => instance ?? (instance = new SoftwareModeMgr());

    /// <summary>
    /// Copied objects, the newest on top.
    /// </summary>
    public Stack<PeldaRel.CopyPasteable> clipboard = new Stack<PeldaRel.CopyPasteable>();

    /// <summary>
    /// Full speed: no frame cap.
    /// </summary>
    public void FullFPS()
    {
        Application.targetFrameRate = -1;
    }

    /// <summary>
    /// Balanced: capped at the screen's refresh rate.
    /// </summary>
    public void AUTOFPS()
    {
        Application.targetFrameRate = Screen.currentResolution.refreshRate;
    }

    /// <summary>
    /// Power saving: capped at half the screen's refresh rate.
    /// </summary>
    public void HalfFPS()
    {
        Application.targetFrameRate = Screen.currentResolution.refreshRate / 2;
    }

    /// <summary>
    /// Objects copied in the project before cannot be pasted into the new one.
    /// </summary>
    public void OnProjectLoaded()
    {
        clipboard.Clear();
    }
}
