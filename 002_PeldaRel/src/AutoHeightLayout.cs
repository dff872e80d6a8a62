/*
 * Stacks registered child items top to bottom inside this rect and scrolls them. RunPositionClamp
 * drops destroyed items, orders the rest by sibling index and gives each a target y below the
 * previous one, starting from the eased Offset. UpdateScroller sums item heights each physics step
 * to size the scrollbar and derive Scrollable, the distance that can be scrolled. Wheel input
 * writes the scrollbar, whose change event sets scrollDestination, and FixedUpdate eases Offset
 * toward it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AutoHeightLayout : MonoBehaviour
{
    [SerializeField] Scrollbar slider;
    [SerializeField] AnimationCurve ScrollSpeedCurve;
    List<AutoHeightLayoutClips> clips = new List<AutoHeightLayoutClips>();
    float scrollDestination;

    public Range range = new Range()
    {
        Min = 0,
        Max = 0
    };

    /// <summary>
    /// 内容去完全展示的高度
    /// </summary>
    public float ContentHeight { get; private set; }

    /// <summary>
    /// 外露的高度
    /// </summary>
    public float Scrollable { get; private set; }

    /// <summary>
    /// Time until which FixedUpdate keeps repositioning items even after Offset has reached its
    /// target.
    /// </summary>
    private float clampStopTime;
    public float Offset = 0;
    public float speed = 35;

    private void Start()
    {
        slider.onValueChanged.AddListener(slidervaluechanged);
        RunPositionClamp();
    }

    void slidervaluechanged(float arg0)
    {
        ValidateValue();
    }

    private void ValidateValue()
    {
        // With the scrollbar at 0.5 and Scrollable 300 the target becomes 150; SetDirty keeps
        // positions updating while items settle.
        scrollDestination = slider.value * Scrollable;
        SetDirty();
    }

    void Update()
    {
        if (PointerOverTimelineArea())
        {
            if (UserInputUtility.Get(0))
            {
                return;
            }

            float mouseWheel = UserInputUtility.GetMouseWheel();

            float curver = ScrollSpeedCurve.Evaluate(mouseWheel);

            // Without left Control the wheel scrolls this list; with it the scaled amount goes to
            // RulerHeaderDrawer instead.
            if (!UserInputUtility.Get(KeyCode.LeftControl))
            {
                if (Scrollable != 0)
                {
                    var goal2 = Offset;
                    // A curve result of 1 at speed 35 moves the target 35 units up. The new value
                    // reaches scrollDestination only through the scrollbar's change event, which a
                    // changed slider value raises.
                    goal2 -= curver * speed;
                    SetOffsetBySlider(goal2);
                }
            }
            else
            {
                RulerHeaderDrawer.ApplyScrollDelta(curver * speed);
            }
        }
    }

    internal void SetDirty()
    {
        clampStopTime = Time.time + 2f;
    }

    public void SetOffsetBySlider(float value)
    {
        // Clamped to 0..Scrollable and turned into a fraction, so 450 with Scrollable 300 gives 1.
        // When nothing can scroll the slider goes to 0 instead of dividing by zero.
        value = Mathf.Clamp(value, 0, Scrollable);
        if (Scrollable > 0)
        {
            SetSliderValue(value / Scrollable);
        }
        else
        {
            SetSliderValue(0);
        }
    }

    private void SetSliderValue(float value = 0)
    {
        if (float.IsNaN(value) || float.IsInfinity(value))
        {
            value = 0;
        }

        if (slider.value != value)
        {
            slider.value = Mathf.Clamp01(value);
        }
    }

    private bool PointerOverTimelineArea()
    {
        var mousePos = UserInputUtility.MousePosition;
        var trackControlsRect = transform as RectTransform;
        if (mousePos.y < trackControlsRect.rect.height)
            return true;

        return false;
    }

    void FixedUpdate()
    {
        // Repositions while the offset is still moving or within two seconds of the last SetDirty;
        // the scrollbar is resized every step.
        if (Offset != scrollDestination || clampStopTime > Time.time)
        {
            RunPositionClamp();
        }

        UpdateScroller();
    }

    private void OnEnable()
    {
        RunPositionClamp();
    }

    private void UpdateScroller()
    {
        float height = (transform as RectTransform).rect.height;

        float contentH = 0;
        for (int i = 0; i < clips.Count; i++)
        {
            contentH += clips[i].ItemHeight;
        }

        if (contentH != ContentHeight)
        {
            ContentHeight = contentH;
            SetDirty();
        }

        if (contentH != 0)
        {
            // Visible fraction of the content: height 200 and content 800 give 0.25, a handle size
            // of 0.4 and a Scrollable of 800 - 200 + 20 = 620.
            float a = (height / contentH);
            if (a >= 1)
            {
                slider.gameObject.SetActive(false);
            }
            else
            {
                slider.gameObject.SetActive(true);
            }

            slider.size = Mathf.Clamp01(a) * 0.8f + 0.2f;

            var scrollable_ = contentH - height + 20;
            scrollable_ = Mathf.Clamp(scrollable_, 0, float.PositiveInfinity);

            if (Scrollable != scrollable_)
            {
                Scrollable = scrollable_;
                ValidateValue();
            }
        }
    }

    void RunPositionClamp()
    {
        // Moves about a quarter of the remaining distance per call and snaps once within one unit.
        Offset = Mathf.Lerp(Offset, scrollDestination, 0.255f);

        if (Mathf.Abs(Offset - scrollDestination) < 1)
        {
            Offset = scrollDestination;
        }

        // Each item's y is the running offset minus its own height: at offset 0 with heights 50
        // and 30 the targets are -50 and -80.
        float zero = 0 + Offset;
        clips.RemoveAll(item => !item);
        clips.Sort((a, b) => a.transform.GetSiblingIndex().CompareTo(b.transform.GetSiblingIndex()));
        for (int i = 0; i < clips.Count; i++)
        {
            var clip = clips[i];
            if (clip.gameObject.activeInHierarchy)
            {
                zero -= clip.ItemHeight;
                clip.SetPosition(zero);
            }
        }
    }

    public bool Contains(AutoHeightLayoutClips clip) => clips.Contains(clip);

    /// <summary>
    /// 一定注意注册 ！！！
    /// </summary>
    /// <param name="clip"></param>
    internal void Register(AutoHeightLayoutClips clip)
    {
        clips?.Add(clip);
        RunPositionClamp();
    }

    internal void UnRegister(AutoHeightLayoutClips clip)
    {
        clips?.Remove(clip);
        RunPositionClamp();
    }
}
