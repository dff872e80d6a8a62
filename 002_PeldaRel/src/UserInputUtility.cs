/*
 * Tracks keyboard and mouse state from Unity's Input class and turns raw button presses into
 * click, single-click, double-click and right-click flags plus matching UnityEvents. Run drives
 * everything: it updates left-click state, then right-click state, then mouse speed, using static
 * timers and positions kept between calls. Each flag stays true only until the next Run, so the
 * flags and timers are meaningful when Run is called once per frame and read after it. A separate
 * list of lock predicates, combined with OR, backs the LockOperation property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static PeldaRelEditor;

#pragma warning disable CS0168
public static class UserInputUtility
{
    /// <summary>
    /// Holds a list of bool predicates and combines their results with AND or OR, stopping at the
    /// first decisive result so later predicates may not run.
    /// </summary>
    class BooleanFunc
    {
        public enum FunctionFlag
        {
            and, or

        }
        public void RegisterLockOperateEvent(Func<bool> lockevent)
        {
            events.Add(lockevent);

        }

        public void UnRegisterLockOperateEvent(Func<bool> lockevent)
        {
            events.Remove(lockevent);
        }
        public bool ContainsLockOperateEvent(Func<bool> lockevent)
        {
            return events.Contains(lockevent);
        }
        /// <summary>
        /// With an empty list, AND returns true and OR returns false. Example: predicates returning
        /// false, true and a third one give OR = true after only two calls.
        /// </summary>
        public bool Invoke(FunctionFlag flag = FunctionFlag.or)
        {
            switch(flag)
            {
                case FunctionFlag.and:
                    {
                        foreach (var item in events)
                        {
                            if (!item.Invoke())
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                case FunctionFlag.or:
                    {
                        foreach (var item in events)
                        {
                            if (item.Invoke())
                            {
                                return true;

                            }

                        }
                        return false;
                    }
                default:
                    return false;

            }


        }
        /// <summary>
        /// A List, so the same delegate can be registered twice, and Remove then takes out only one
        /// occurrence.
        /// </summary>
        List<Func<bool>> events = new List<Func<bool>>();

        /// <summary>
        /// Lets an instance be used directly as a bool, always in OR mode, so one true predicate is
        /// enough.
        /// </summary>
        public static implicit operator bool(BooleanFunc func)
        {
            return func.Invoke(FunctionFlag.or);
        }
    }
    static BooleanFunc _lock_operation_events = new BooleanFunc();

    /// <summary>
    /// Re-evaluates every registered predicate on each read and is true when any returns true. It
    /// is false when none are registered.
    /// </summary>
    public static bool LockOperation => _lock_operation_events;
    public static void RegisterLockOperateEvent(Func<bool> lockevent)
    {
        _lock_operation_events.RegisterLockOperateEvent(lockevent);

    }

    public static void UnRegisterLockOperateEvent(Func<bool> lockevent)
    {
        _lock_operation_events.UnRegisterLockOperateEvent(lockevent);

    }
    public static void ContainsLockOperateEvent(Func<bool> lockevent)
    {
        _lock_operation_events.ContainsLockOperateEvent(lockevent);

    }

    public static bool GetKey(this UnityEngine.Object obj, KeyCode keya, KeyCode keyb)
    {
        return Get(keya) && Get(keyb);
    }

    #region 鼠标行为
    /// <summary>
    /// In seconds. It is the longest left-button hold that still counts as a click, the wait for a
    /// second click before a single click is reported, and the longest right-button press that
    /// counts.
    /// </summary>
    public const float ClickTimeSpan = 0.35f;
    /// <summary>
    /// Seconds the left button has been held, accumulated while it is down and reset to zero when
    /// the button is up.
    /// </summary>
    private static float MouseHoldTime { get; set; }

    /// <summary>
    /// Counts down after a click. While it is positive, another click near ClickLocation becomes a
    /// double click; when it reaches zero, a single click is reported.
    /// </summary>
    private static float SecondClickTimer { get; set; }

    /// <summary>
    /// Raw pixel change of the mouse since the previous Run; it is not scaled and not divided by
    /// time. Example: moving from (100,100) to (103,104) gives (3,4) and MouseSpeedf 5.
    /// </summary>
    public static Vector2 MouseSpeed { get; private set; }

    public static float MouseSpeedf { get { return MouseSpeed.magnitude; } }

    /// <summary>
    /// Baseline for MouseSpeed, rewritten on every Run, so setting it from elsewhere changes only
    /// the next computed delta.
    /// </summary>
    internal static Vector2 LastFramePositionV2 { private get; set; }



    internal static bool GetDown(KeyCode p)
    {
        return Input.GetKeyDown(p);
    }
    internal static bool GetDown(int p)
    {
        return Input.GetMouseButtonDown(p);
    }
    /// <summary>
    /// Unity throws if the axis name is not defined in the Input Manager, so the axis names used
    /// below must exist there.
    /// </summary>
    internal static float GetAxis(string axisName)
    {
        return Input.GetAxis(axisName);
    }
    internal static bool GetUp(KeyCode k)
    {
        return Input.GetKeyUp(k);
    }

    internal static bool GetUp(int k)
    {
        return Input.GetMouseButtonUp(k);
    }

    internal static bool Get(KeyCode k)
    {
        return Input.GetKey(k);
    }

    internal static bool Get(int k)
    {
        return Input.GetMouseButton(k);
    }



    internal static bool Anykey { get { return Input.anyKey; } }
    internal static bool AnykeyDown { get { return Input.anyKeyDown; } }

    private static bool m_Click;

    public static int GetMousePos(out int x, out int y)
    {
        x = y = 0;
        return 0;
    }

    public static bool Alt
    {
        get
        {
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        }
    }

    internal static float GetMouseWheel()
    {
        return GetAxis("Mouse ScrollWheel");

    }

    internal static float GetVertical()
    {
        return GetAxis("Vertical");
    }

    internal static float GetHorizontal()
    {
        return GetAxis("Horizontal");
    }

    internal static float GetMouseX()
    {
        return GetAxis("Mouse X");
    }

    internal static float GetMouseY()
    {
        return GetAxis("Mouse Y");
    }

    /// <summary>
    /// 判断是否按下了CTRL键
    /// </summary>
    public static bool Ctrl
    {
        get
        {

            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);

        }
    }

    /// <summary>
    /// 判断是否按下了SHIFT键
    /// </summary>
    public static bool Shift
    {
        get
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

        }
    }

    /// <summary>
    /// True while either side of Alt, Ctrl or Shift is held.
    /// </summary>
    public static bool AnyCmd { get { return Alt || Ctrl || Shift; } }
    /// <summary>
    /// 鼠标左键单击
    /// </summary>
    public static bool Click
    {
        get
        {
            return m_Click;
        }

        private set
        {
            m_Click = value;
        }
    }
    /// <summary>
    /// 用于检查鼠标右键是否单击
    /// </summary>
    public static bool RightClick
    {
        get; private set;
    }


    /// <summary>
    /// 用于检查鼠标是否单击
    /// </summary>
    public static bool SingleClick { get; private set; }

    /// <summary>
    /// 用于检查鼠标是否双击
    /// </summary>
    public static bool DoubleClick { get; private set; }

    public static UnityEvent OnClick { get; private set; }
    /// <summary>
    /// GetPersistentEventCount counts only serialized listeners, so listeners added through
    /// AddListener are not counted, and every Register method here uses AddListener.
    /// </summary>
    static public int OnClickEventCount => OnClick.GetPersistentEventCount();
    public static UnityEvent OnSingleClick { get; private set; }

    static public int OnSingleClickEventCount => OnSingleClick.GetPersistentEventCount();

    public static UnityEvent OnDoubleClick { get; private set; }
    static public int OnDoubleClickEventCount => OnDoubleClick.GetPersistentEventCount();

    #endregion
    /// <summary>
    /// Creates the three events before any member is used, so the Register and Clear methods and
    /// the Invoke calls in Run do not hit null.
    /// </summary>
    static UserInputUtility()
    {
        OnClick = new UnityEvent();
        OnSingleClick = new UnityEvent();
        OnDoubleClick = new UnityEvent();
    }

    public static Vector3 MousePosition
    {
        get
        {
            // Scales Unity's pixel position by Player.ScreenPixelScale. The drag thresholds and
            // MouseSpeed below use the unscaled Input.mousePosition instead.
            return Input.mousePosition * Player.ScreenPixelScale;
        }
    }
    public static Vector2 MousePositionv2
    {
        get
        {

            // Gives the same scaled position as MousePosition, with z dropped by the Vector3 to
            // Vector2 conversion.
            return Input.mousePosition * Player.ScreenPixelScale;
        }
    }


    [Obsolete("PeldaRelEditor.Editor.CameraModule.SceneViewPortToRay")]
    public static Ray mainCameraToScreenPointRay
    {
        get
        {
            return Editor.CameraModule.SceneViewPortToRay;
        }
    }


    public static Vector2 ViewPortPointToFullScreen(Vector2 input)
    {
        return input;
    }


    /// <summary>
    /// RemoveAllListeners removes listeners added at runtime and leaves persistent ones in place.
    /// </summary>
    public static void ClearMouseLeftEvnet()
    {
        ClearClickEvent();
        ClearSingleClickEvent();
        ClearDoubleClickEvent();
    }
    public static void ClearClickEvent()
    {
        OnClick.RemoveAllListeners();
    }

    public static void ClearSingleClickEvent()
    {
        OnSingleClick.RemoveAllListeners();
    }
    public static void ClearDoubleClickEvent()
    {
        OnDoubleClick.RemoveAllListeners();
    }

    public static void RegisterClickEvent(UnityAction action)
    {
        OnClick.AddListener(action);
    }
    public static void RegisterSingleClickEvent(UnityAction action)
    {
        OnSingleClick.AddListener(action);
    }

    public static void RegisterDoubleClickEvent(UnityAction action)
    {
        OnDoubleClick.AddListener(action);
    }

    public static void UnRegisterClickEvent(UnityAction action)
    {
        OnClick.RemoveListener(action);
    }
    public static void UnRegisterSingleClickEvent(UnityAction action)
    {
        OnSingleClick.RemoveListener(action);
    }

    public static void UnRegisterDoubleClickEvent(UnityAction action)
    {
        OnDoubleClick.RemoveListener(action);
    }

    /// <summary>
    /// Each step resets its own flags at the start, so Click, SingleClick, DoubleClick and
    /// RightClick are true only until the next Run.
    /// </summary>
    public static void Run()
    {
        ActionForClick();
        ActionForRightClick();
        ActionForMouseSpeed();
    }
    static Vector3 downlocation = Vector3.zero;
    static Vector2 ClickLocation = new Vector2();


    private static void ActionForMouseSpeed()
    {
        // The delta is taken before the baseline is overwritten; if these two lines were swapped,
        // the result would always be zero.
        MouseSpeed = (Vector2)Input.mousePosition - LastFramePositionV2;
        LastFramePositionV2 = Input.mousePosition;
    }
    static Vector2 right_GetDownPosition = new Vector2();
    /// <summary>
    /// Starting at negative infinity makes the elapsed time infinite, so a release with no recorded
    /// press fails the time check.
    /// </summary>
    static float right_GetDownTime = float.NegativeInfinity;
    private static void ActionForRightClick()
    {
        RightClick = false;
        if (GetUp((int)MouseButton.Right))
        {
            // A release more than 4 raw pixels from the press counts as a drag and leaves
            // RightClick false.
            if (Vector2.Distance(right_GetDownPosition, Input.mousePosition) > 4)
            {

            }
            else
            {
                // Example: a press at t=10.0 and a release at t=10.2 give 0.2, which is below
                // 0.35, so RightClick is true until the next Run.
                RightClick = Time.time - right_GetDownTime < ClickTimeSpan;

            }
        }
        // The press is recorded after the release check, so the release test always uses the
        // previous press.
        if (GetDown((int)MouseButton.Right))
        {
            right_GetDownPosition = Input.mousePosition;
            right_GetDownTime = Time.time;
        }

    }

    private static void ActionForClick()
    {
        Click = false;
        SingleClick = false;
        DoubleClick = false;

        // The pending single click is settled before this frame's release is checked. If the timer
        // expires on the same frame as a new quick click, that click starts a new window.
        if (SecondClickTimer > 0)
        {
            SecondClickTimer -= Time.deltaTime;

            if (SecondClickTimer <= 0)
            {
                SingleClick = true;
                OnSingleClick.Invoke();
                SecondClickTimer = 0f;
            }

        }

        if (GetUp((int)MouseButton.Left))
        {
            // A squared distance over 25 means the pointer moved more than 5 raw pixels since the
            // press, so the release is treated as a drag. Returning here also skips the press and
            // hold-time updates for the rest of this call.
            if ((downlocation - Input.mousePosition).sqrMagnitude > 25)
                return;

            // MouseHoldTime holds only the time accumulated before this frame, because it is
            // updated after this check. Example: a 0.2 s hold passes, a 0.5 s hold does not.
            if (MouseHoldTime < ClickTimeSpan)
            {
                if (SecondClickTimer > 0f)
                {
                    // ClickLocation and MousePositionv2 are both scaled positions, so this 10-unit
                    // radius is measured in scaled units, unlike the 5-pixel drag check.
                    if ((MousePositionv2 - ClickLocation).sqrMagnitude < 10 * 10) //当鼠标足够接近的时候,才有可能触发双击或者第二次单击事件
                    {
                        DoubleClick = true;
                        OnDoubleClick.Invoke();
                        // Zeroing the timer cancels the pending single click, so a double click
                        // does not also report SingleClick.
                        SecondClickTimer = 0f;
                    }
                    else
                    {
                        // A quick click too far from the first one becomes the new first click and
                        // restarts the window; no single click is reported for the earlier one.
                        SecondClickTimer = ClickTimeSpan; //刷新时间
                    }
                }
                else
                {
                    SecondClickTimer = ClickTimeSpan;
                }


                // Click is set and OnClick fires for every qualifying release, including both
                // clicks of a double click.
                Click = true;
                OnClick.Invoke();
                // Stored after the checks, so the next click is compared against this one.
                ClickLocation = MousePositionv2;
            }
        }
        if (GetDown((int)MouseButton.Left))
        {
            downlocation = Input.mousePosition;
        }

        // When reached on the release frame, the button is already up, so the hold time resets for
        // the next press.
        if (Input.GetMouseButton((int)MouseButton.Left))
        {
            MouseHoldTime += Time.deltaTime;
        }
        else
        {
            MouseHoldTime = 0f;

        }

    }




}
#pragma warning restore CS0168
