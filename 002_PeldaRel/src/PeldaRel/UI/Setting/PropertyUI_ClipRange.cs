/*
 * Edits a clip's start and end times through two input fields that show h:m:s text, while the
 * property stores whole seconds. Typing is filtered on each change. When editing ends, TextToTime
 * parses the text and the seconds go to Property.Value. SecondToTime re-renders the field, and
 * AdjustEndTime moves the end past the start when needed before Property.OnValueChanged is raised.
 * FixedUpdate polls Property.IsSystemInput, so values set from code are pulled into the fields
 * once and the flag is cleared.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/ClipRange")]
    internal class PropertyUI_ClipRange : BaseItem<Property_ClipRange>
    { 
        [SerializeField] private Text text;
        [SerializeField] private InputField start;
        [SerializeField] private InputField end;
        /// <summary>
        /// Matches any character that is not a digit or a colon; LimitInputFieldValue deletes these
        /// matches.
        /// </summary>
        private const string pattern = @"[^0123456789:]"; // 匹配非数字,:字符
        /// <summary>
        /// Re-entry guard: assigning start.text fires onValueChanged again, and the nested call
        /// must not rerun the filter.
        /// </summary>
        private bool isChanging = false;

        protected override void Start()
        {
            text.text = Property.Value.Text;
            start.text= SecondToTime(Property.Value.start);
            start.onValueChanged.AddListener(LimitInputFieldValue);
            start.onEndEdit.AddListener(SetStartTime);
            end.text = SecondToTime(Property.Value.end);
            end.onValueChanged.AddListener(LimitInputFieldValue);
            end.onEndEdit.AddListener(SetEndTime);
        }

        /// <summary>
        /// 系统驱动
        /// </summary>
        private void FixedUpdate()
        {
            // The flag is cleared only after the fields, the end adjustment and the change
            // notification have run, so each system write is handled once.
            if (Property.IsSystemInput)
            {
                start.text = SecondToTime(Property.Value.start);
                end.text = SecondToTime(Property.Value.end);
                AdjustEndTime();
                Property.OnValueChanged();
                Property.IsSystemInput = false;
            }
        }

        #region 文本到时间的转换，毫秒部分的转换我们只需要用放大的方式来输入即可
        /// <summary>
        /// 秒转化为00:00:00格式
        /// </summary>
        /// <param name="second"></param>
        private string SecondToTime(float second)
        {
            //计算小时部分
            int hour=(int)second / 3600;
            //计算分钟部分
            int minute = (int)second / 60 % 60;
            //计算秒部分
            int seconds = (int)second % 60;
            // The float is truncated before splitting and the parts are not zero-padded: 3725.9
            // gives hour 1, minute 2 and seconds 5, so the text is "1:2:5".
            return $"{hour}:{minute}:{seconds}";
        }

        /// <summary>
        /// 限定输入框可输入范围
        /// </summary>
        /// <param name="text"></param>
        private void LimitInputFieldValue(string text)
        {
            if (!isChanging)
            {
                isChanging = true;
                // When the start field is not focused, the text is left as it is and the guard is
                // released before returning.
                if (!start.isFocused)
                {
                    isChanging = false;
                    return;
                }
                // Period, comma and semicolon become colons first, so "1.30" ends as "1:30"
                // instead of losing its separator to the pattern.
                text = Regex.Replace(text, @"[.,;]", ":");
                start.text = Regex.Replace(text, pattern, string.Empty);
                isChanging = false;
            }
        }

        /// <summary>
        /// 设置开始时间
        /// </summary>
        /// <param name="start"></param>
        private void SetStartTime(string start)
        {
            //获取设定的开始时间,以秒为单位
            TextToTime(start, out int second);
            // A failed parse leaves second at 0, so the start becomes 0.
            Property.Value.start = second;
            this.start.text = SecondToTime(second);//设置输出格式
            // Adjusting after writing the start means an end earlier than the new start is moved
            // before listeners are notified.
            AdjustEndTime();
            Property.OnValueChanged();
        }

        /// <summary>
        /// 设置结束时间
        /// </summary>
        /// <param name="end"></param>
        private void SetEndTime(string end)
        {
            TextToTime(end, out int second);
            Property.Value.end = second;
            this.end.text = SecondToTime(second);
            AdjustEndTime();
            Property.OnValueChanged();
        }

        /// <summary>
        /// 将文本转换为00:00:00的形式
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private void TextToTime(string text,out int second)
        {
            second = 0;
            //没有冒号,那么则是放大的形式
            if (!text.Contains(":"))
            {
                // A bare number is read as seconds and clamped to 1..65535, so "0" gives 1 and
                // "70000" gives 65535.
                if (int.TryParse(text, out int se))
                {
                    if (se<1)
                    {
                        se = 1;
                    }
                    if (se>65535)
                    {
                        se = 65535;
                    }
                    second = se;
                }
                else
                {
                  EvravelDebug.LogError("时间输入格式错误:"+text);
                }
            }
            else
            {
                //按冒号分割数组依次输出
                string[] arr = text.Split(new char[] { ':' });
                // Two parts are minutes and seconds, so "2:30" gives 150. The parts are not
                // range-checked, so "1:75" gives 135.
                if (arr.Length == 2)//分钟
                {
                    if (int.TryParse(arr[0], out int i) && int.TryParse(arr[1], out int j))
                    {
                        second = i * 60 + j;
                        return;
                    }
                    Debug.LogErrorFormat("对" + arr[0] + ", " + arr[1] + "作语法分析失败");
                }
                else if (arr.Length >= 3)//小时
                {
                    // Three or more parts take the first three as hours, minutes and seconds, so
                    // "1:02:03" gives 3723; any further parts are ignored.
                    if (int.TryParse(arr[0], out int i) && int.TryParse(arr[1], out int j) && int.TryParse(arr[2], out int z))
                    {
                        second = i * 3600 + j * 60 + z;
                        return;
                    }
                    Debug.LogErrorFormat("对" + arr[0] + ", " + arr[1] + ", " + arr[2] + "作语法分析失败");
                }
                else
                {
                    EvravelDebug.LogError("时间输入格式错误:" + text);
                }
            }
        }
        #endregion

        /// <summary>
        /// 调整结束时间
        /// </summary>
        private void AdjustEndTime()
        {
            // The end is rebuilt as start plus Span only when the start exceeds the end: start
            // 100, end 50 and Span 10 give end 110. Equal values are kept.
            if (Property.Value.start>Property.Value.end)
            {
                Property.Value.end = Property.Value.start + Property.Value.Span;
                end.text = SecondToTime(Property.Value.end);    
            }
        }
    }
}
