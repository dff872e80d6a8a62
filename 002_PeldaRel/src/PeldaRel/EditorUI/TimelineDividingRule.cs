/*
 * Draws the time ruler above the timeline: two DividingRule tick strips, a row of pooled time
 * labels, and pointer handling that moves the time cursor. TimelineDividingRule creates the
 * TimelineDividingRuleComponent through the layout system and calls init, which builds both rulers
 * and the label pool. FixedUpdate hashes the view transform together with the timeline system's
 * scale, range and offset, and sets isDirty when that hash changes. Update then rebuilds ticks and
 * labels once. Clicks and drags on the ruler convert the pointer to a time and send it to
 * UpdateTimeCursor.
 */
using System.Collections;
using System.Collections.Generic;
using QualaDex.Serializable;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    /// <summary>
    ///     在时间轴中位置参考 , 存储交互组件
    /// </summary>
    internal class TimelineTimeText : RectMonoBehaviour, IRecyclable, IObjectPoolObject, IPointerClickHandler
    {
        public Text Text;
        internal TimelineDividingRuleComponent Parent;

        public void OnPointerClick(PointerEventData eventData)
        {
            Parent?.TimeTextClicked(this);
        }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        // IObjectPool 实现

        public void OnInstantiate()
        {
            //不能设置为null, 因为Unity销毁的对象 与null 判断相等 , 访问可能为null的引用会出错
            if (Text == null)
                Text = GetComponent<Text>();
        }

        /// <summary>
        /// Names the label after its second and places it at (pos, py) from the ruler's
        /// bottom-left. The seconds are formatted with ClassesHelper.SecToTimeString.
        /// </summary>
        internal void SetDetail(int sec, float pos, float py = 0f)
        {
            name = $"[Time - {sec}]";
            Rect.anchoredPosition = new Vector2(pos, py);
            if (Text == null)
                Text = GetComponent<Text>();
            if (Text)
                Text.text = ClassesHelper.SecToTimeString(sec);
            else
                EvravelDebug.LogError("没有找到文本组件");
        }
    }

    internal class TimelineDividingRuleComponent : UIElement, IDragHandler, IPointerDownHandler
    {
        float pixelOffset;
        DividingRule Ruler_A;
        DividingRule Ruler_B;
        /// <summary>
        /// Last hash seen by FixedUpdate; a differing hash is what marks the ruler dirty.
        /// </summary>
        long updatedHash;

        bool isDirty;
        ObjectPool<TimelineTimeText> objectPool;

        TimelineSystem sys;
        #region 操作过程

        void Update()
        {
            if (isDirty)
            {
                isDirty = false;
                updateRulerDeltas();
            }
        }

        #endregion

        #region 初始化

        internal void init()
        {
            var ruler_a_gameobj = new GameObject("dr_min");
            var rect = ruler_a_gameobj.AddComponent<RectTransform>();
            rect.SetParent(transform);
            rect.localScale = Vector3.zero;
            rect.localRotation = Quaternion.identity;
            rect.SetAsDefaultValue();

            // Ruler B is cloned from this object before either ruler gets its own anchors, so both
            // start from the same transform settings.
            var ruler_b_gameobj = Instantiate(rect.gameObject, transform);
            ruler_b_gameobj.name = "dr_sec";

            //设置模式

            rect.pivot = rect.anchorMin = Vector2.up; //左上方开始渲染
            rect.anchorMax = Vector2.one; //向右下方扩张
            rect.offsetMin = rect.offsetMax = Vector2.zero;

            // Ruler A is a 5-pixel strip pinned to the top edge and stretched across the width.
            // Ruler B fills the area from 2 pixels above the bottom up to the top.
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 5);

            //设置好砍度了
            Ruler_A = ruler_a_gameobj.AddComponent<DividingRule>();

            var ruler_b_rect = ruler_b_gameobj.transform as RectTransform;
            ruler_b_rect.pivot = ruler_b_rect.anchorMin = Vector2.zero;
            ruler_b_rect.anchorMax = Vector2.one;
            ruler_b_rect.offsetMin = Vector2.up * 2;
            ruler_b_rect.offsetMax = Vector2.zero;
            Ruler_B = ruler_b_gameobj.AddComponent<DividingRule>();

            var colors = ResMgr.TimelineColors;
            // Both rulers use the ruler colour from ResMgr.TimelineColors.
            Ruler_A.color = Ruler_B.color = colors["时间轴标尺"];

            getReadyTimeTextPool();

            updateRulerDeltas();
        }

        void getReadyTimeTextPool()
        {
            // Builds one template label sized to the preferred size of 00:00 plus 2 pixels each
            // way. It registers the label as the pool prototype and then takes the
            // TimelineTimeText pool.
            var timetag = new GameObject("[time]");
            var rect = timetag.AddComponent<RectTransform>();
            var text = timetag.AddComponent<Text>();
            text.transform.SetParent(transform);

            rect.localScale = Vector3.one;
            rect.localRotation = Quaternion.identity;
            rect.SetAsDefaultValue();
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.zero;
            rect.anchoredPosition = Vector3.zero;

            var colors = ResMgr.TimelineColors;
            text.SetAsDefaultValue();
            text.color = colors["时间轴标尺文本"];
            text.fontSize = 12;
            text.alignment = TextAnchor.LowerLeft;
            text.alignByGeometry = true;
            text.raycastTarget = false;
            text.maskable = true;

            text.text = "00:00";

            var preferedH = text.preferredHeight;
            text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, preferedH + 2);
            var preferedW = text.preferredWidth;
            text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, preferedW + 2);

            var comp = text.gameObject.AddComponent<TimelineTimeText>();
            comp.Text = text;
            // The template stays inactive; pooled labels are shown through Prepare.
            comp.gameObject.SetActive(false);
            PeldaRelEditor.Editor.ObjectPool_init(comp);
            objectPool = PeldaRelEditor.Editor.GetObjectPool<TimelineTimeText>();
        }
        #endregion


        #region 核心
        private void FixedUpdate()
        {
            if(sys==null)
            {
                sys = PeldaRelEditor.Editor?.TimelineSystem;
            }

            if (sys == null) return;

            // Hashing is skipped while a rebuild is pending; the next hash is compared with the
            // value stored before it.
            if (!isDirty)
            {
                var hash = Rect.TransformViewHash();
                hash = hash
                    .MixHash(sys.TimelineScale)
                    .MixHash(sys.PixelPerSecond)
                    .MixHash(dividePerSec)
                    .MixHash(pixelOffset)
                    .MixHash(sys.RepresentStart)
                    .MixHash(sys.RepresentEnd);
                if (hash != updatedHash)
                {
                    updatedHash = hash;
                    isDirty = true;
                }
            }
        }

        void updateRulerDeltas()
        {
            if (sys == null)
            {
                sys = PeldaRelEditor.Editor?.TimelineSystem;
            }
            if (sys == null) return;


            // Represented start converted to pixels; both rulers and every label are shifted left
            // by this amount.
            pixelOffset = sys.RepresentStart * sys.Time2Pixels;

            var view_w = Rect.rect.width;
            var time_w = view_w * sys.Pixel2Time; //这是最多可显示的时间量,已slider控制

            var refinement = 1;

            // Halves the visible span until it is at most 24, doubling the label step each time.
            // For example, a span of 100 becomes 12.5 with refinement 8, so labels fall every 8
            // seconds.
            while (time_w > 24)
            {
                time_w /= 2;
                refinement *= 2;
            }

            // This local hides the field: the halved span times 10 sub-ticks gives ruler A's
            // count, while ruler B gets one tick per halved unit.
            var dividePerSec = time_w * this.dividePerSec;

            Ruler_A.SetCount(dividePerSec);
            Ruler_B.SetCount(time_w);
            Ruler_A.SetOffset(pixelOffset);
            Ruler_B.SetOffset(pixelOffset);

            //定义一个局部函数，返回复用的时间文本
            var index = 0;
            // Hands out labels in order, reusing those from the previous rebuild and popping new
            // ones from the pool only when the list runs out. Afterwards, index holds the number
            // of labels used.
            TimelineTimeText obtain()
            {
                if (index == alreadyShownTextlabel.Count)
                {
                    // 池中没有了,扩容
                    var newbell = objectPool.Pop();
                    newbell.Parent = this;
                    alreadyShownTextlabel.Add(newbell);
                }

                return alreadyShownTextlabel[index++];
            }

            // DividingRule的总宽度，必须由我们获得，而不是调用Rect.width,如-34为右侧按钮保留的空间
            var total_w = (view_w - 34);

            // int section
            var start = (int)sys.RepresentStart / refinement;
            // The start is truncated to an integer and divided by refinement in integer
            // arithmetic, and the end goes one step further to cover the right edge. For example,
            // range 3.7 to 20.2 with refinement 4 gives i from 0 to 6, which is seconds 0 to 24.
            var end = (int)sys.RepresentEnd / refinement + 1;

            var per_w = refinement * sys.Time2Pixels;
            var tw = 50f;
            // hp is true when labels are less than 100 pixels apart, which is closer than two
            // 50-pixel label widths.
            var hp = per_w < tw * 2;

            for (var i = start; i <= end; i++)
            {
                var sec = i * refinement;

                // x = seconds × Time2Pixels − start offset + the 3-pixel label nudge.
                var pos_x = sys.Time2Pixels * sec - pixelOffset + timelabelOffset;

                var pos_y = 0f;
                // A label that lands within one label width past the usable edge is clamped to the
                // edge, and it is raised 9 pixels when labels are dense. Labels further right keep
                // their computed position.
                if (pos_x > total_w && pos_x < total_w + tw)
                {
                    //此时时间抬头超出了一定范围
                    pos_x = total_w; // 忽略偏移

                    if (hp)
                    {
                        //对于非常紧密的时间 , 我们需要做的是 跳动着显示它
                        pos_y = 9;
                    }
                    else
                    {
                        //若仅仅指当前显示严重不清的情况,则跳着进行显示
                        if (pos_x - total_w > 5)
                        {
                            pos_y = -3;
                        }
                    }
                }

                var timeText = obtain();
                timeText.SetDetail(sec, pos_x, pos_y);
            }

            // 最后一部分内容
            for (var i = alreadyShownTextlabel.Count - 1; i >= index; i--)
            {
                var pop = alreadyShownTextlabel[i];
                objectPool.Push(pop);
                alreadyShownTextlabel.RemoveAt(i);
            }
        }
        #endregion

        /// <summary>
        /// Sub-ticks per unit for ruler A; the value is also mixed into the change hash.
        /// </summary>
        int dividePerSec = 10;
        float timelabelOffset = 3f;

        List<TimelineTimeText> alreadyShownTextlabel = new List<TimelineTimeText>();

        public void OnDrag(PointerEventData eventData)
        {
            SetNewTimeByCurrentCursor();
        }

        public void TimeTextClicked(TimelineTimeText txt)
        {
            EvravelDebug.Log(txt?.Text?.text);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetNewTimeByCurrentCursor();
        }

        void SetNewTimeByCurrentCursor()
        {
            // Pointer down and drag both move the time cursor to the time under the pointer.
            var time = PeldaRelEditor.Editor.TimelineSystem.Pointer2RepresentTime;
            PeldaRelEditor.Editor.TimelineSystem.UpdateTimeCursor(time);
        }
    }

    public class TimelineDividingRule : UGUILayout
    {
        internal TimelineDividingRuleComponent Component;

        /// <summary>
        /// Registers as a layout element with a 20-pixel height aligned to the bottom, plus a mask
        /// graphic.
        /// </summary>
        public TimelineDividingRule() : base("时间轴标尺", getCustomOptions())
        {
        }

        #region 获取自定义选项

        static UGUILayoutOption[] getCustomOptions()
        {
            return new UGUILayoutOption[]
            {
                UGUILayoutOptions.Height(20, UGUILayoutOption.Align.Downside, 
                    0, 194, -20, true),
                UGUILayoutOptions.MaskGraphic()
            };
        }

        #endregion

        #region 子类方法实现

        protected override IEnumerator checkMe()
        {
            // The component must exist and have its layout options applied before init, because
            // init's first rebuild reads the Rect width. The editor receives the reference only
            // after one frame.
            Element = Component = CreateBlankInstance<TimelineDividingRuleComponent>();
            UpdateGUIOptions();
            Component.init();
            yield return null;
            PeldaRelEditor.Editor.TimelineRule = this;
        }

        #endregion
    }
}
