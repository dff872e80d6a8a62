/*
 * Shows and edits the project length as a zero-padded hours:minutes:seconds text field with add
 * and reduce buttons. Update rewrites the text from Player.Time.Max whenever that value changes
 * and the field is not focused. The buttons call the timeline system directly. While the user
 * types, limitedInputFieldsValues filters the text, and at end of edit SubmitTimeInputField parses
 * it to seconds and submits it through submitDuration.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
using System.Text;

namespace PeldaRel.EditorUI
{
    public class TimelineTimeSettingField : RectMonoBehaviour
    {
        [SerializeField]
        private Button add;
        [SerializeField]
        private Button reduce;
        [SerializeField]
        private InputField TimeTextInput;
        /// <summary>
        /// Matches every character that is not a digit or a colon, so removing the matches keeps
        /// only those.
        /// </summary>
        private const string pattern = @"[^0123456789:]";
        /// <summary>
        /// Re-entry guard, needed because assigning TimeTextInput.text raises onValueChanged again.
        /// </summary>
        private bool isInfManaged = false;

        protected override void Start()
        {
            TimeTextInput.onValueChanged.AddListener(limitedInputFieldsValues);
            TimeTextInput.onEndEdit.AddListener(SubmitTimeInputField);
            add.onClick.AddListener(appendDuration);
            reduce.onClick.AddListener(reduceDuration);
        }

        private void Update()
        {
            // Leaves the text alone while the user is typing.
            if (TimeTextInput.isFocused)
                return;

            if (Player.Time == null)
                return;

            // The text is rebuilt only when the maximum differs from the last value shown.
            if (updatedDuration != Player.Time.Max)
            {
                updatedDuration = Player.Time.Max;
                TimeTextInput.text = GetTimeString(updatedDuration);
            }
        }

        private void reduceDuration()
        {
            PeldaRelEditor.Editor?.TimelineSystem?.ReduceDuration();
        }

        private void appendDuration()
        {
            PeldaRelEditor.Editor?.TimelineSystem?.AppendDuration();
        }

        /// <summary>
        /// Last duration written into the field. -1 means none, which forces the next Update to
        /// rewrite the text.
        /// </summary>
        int updatedDuration = -1;
        private void submitDuration(float value)
        {
            PeldaRelEditor.Editor?.TimelineSystem?.SubmitNewDuration(value);
            // Resetting makes Update redraw the text from Player.Time.Max even if the value is
            // unchanged, replacing whatever was typed.
            updatedDuration = -1;
        }



        /// <summary>
        /// Formats seconds as zero-padded hours, minutes and seconds, with a leading minus for
        /// negative input. 3725 gives 01:02:05, -65 gives -00:01:05, and 90000 gives 25:00:00,
        /// since hours are not wrapped.
        /// </summary>
        private string GetTimeString(int sec)
        {
            // Pads values below 10 with one zero, and turns negatives into 0.
            Func<int, string> f = (int value) => {
                if (value < 0)
                    value = 0;
                if (value <= 9)
                    return "0" + value;
                return value.ToString();
            };
            StringBuilder sb = new StringBuilder();
            if (sec < 0)
            {
                sb.Append('-');
                sec = -sec;
            }
            int hour = (sec / 3600);
            int min = sec / 60 % 60;
            int second = sec % 60;
            sb.Append(f(hour));
            sb.Append(':');
            sb.Append(f(min));
            sb.Append(':');
            sb.Append(f(second));
            return sb.ToString();
        }
        /// <summary>
        /// 当输入框确认输入时触发的回调函数
        /// </summary>
        /// <param name="timeText">输入框文本内容有改变</param>
        private void SubmitTimeInputField(string timeText)
        {
            // A plain number is taken as seconds and clamped to 1..65535, so 0 becomes 1 and 70000
            // becomes 65535. Text with colons is not clamped.
            int duration = 0;
            if (timeText.Contains(":") == false)
            {
                if (int.TryParse(timeText, out int result))
                {
                    duration = result;
                    if (duration < 1)
                        duration = 1;
                    if (duration > 65535)
                        duration = 65535;
                }
                else
                {
                    Debug.LogError("error time string" + timeText);
                    return;
                }

            }
            else
            {
                // Two parts are read as minutes and seconds, so 2:30 gives 150. Three or more
                // parts are read as hours, minutes and seconds, with any further parts ignored, so
                // 1:02:03 gives 3723. A part that does not parse, such as the empty one in 2:, is
                // logged and nothing is submitted.
                var split = timeText.Split(':');
                if (split.Length == 2)
                {
                    if (int.TryParse(split[0], out int min) && int.TryParse(split[1], out int sec))
                    {
                        duration = min * 60 + sec;
                    }
                    else
                    {
                        Debug.LogErrorFormat("Unable parse {0} , {1} ", split[0], split[1]);
                        return;
                    }
                }
                else if (timeText.Length >= 3)
                {
                    if (int.TryParse(split[0], out int hour)
                        && int.TryParse(split[1], out int min)
                        && int.TryParse(split[2], out int sec))
                    {
                        duration = min * 60 + sec + hour * 3600;
                    }
                    else
                    {
                        Debug.LogErrorFormat("Unable parse {0} , {1} , {2} ", split[0], split[1], split[2]);
                        return;
                    }
                }
                else
                {
                    Debug.LogError("error time string" + timeText);
                    return;
                }
            }
            submitDuration(duration);
        }

        /// <summary>
        /// 约束输入框输入的值
        /// </summary>
        private void limitedInputFieldsValues(string timeText)
        {
            // Only user typing is filtered. Text set by code while the field is unfocused passes
            // through unchanged.
            if (TimeTextInput.isFocused == false)
                return;
            // Periods, commas and semicolons become colons, so 1.30 becomes 1:30, before every
            // remaining non-digit character is removed.
            timeText = Regex.Replace(timeText, @"[.,;]", ":");
            if (isInfManaged == true)
                return;
            // The assignment below re-enters this method, which returns early while the flag is
            // set.
            isInfManaged = true;
            TimeTextInput.text = Regex.Replace(timeText, pattern, string.Empty);
            isInfManaged = false;
        }
    }
}
