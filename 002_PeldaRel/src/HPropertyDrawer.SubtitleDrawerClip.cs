/*
 * One editable subtitle row: it shows a subtitle's index, text and duration, writes edits back to
 * that subtitle, estimates speech time from the text, and previews the subtitle's span in the
 * player. The parent drawer fills it through Prepare, SetParagraph and SetTimeClamp and hides it
 * through Recycle. Clearing the reference in Recycle is what makes the attached visibility
 * controller report the row as hidden. Applying the estimated time asks the parent to redraw on
 * its next Update.
 */
using CalraRio;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 每一行字幕处理单元
/// 需要受schedule块影响，控制相关下一块的时长即刻变化；可手动修改字幕内容，并修正时长
/// 可以手动编辑语音并播放该文件.
/// </summary>
public class HiePropertties_SubtitleDrawerClip : GridLayoutChildCustom, IRecyclable
{
    [SerializeField]
    private Text txt;

    [SerializeField]
    private InputField txtInput;

    [SerializeField]
    private Button delete;

    [SerializeField]
    private Button createBefore;

    [SerializeField]
    private Text indexDisplay;

    [HideInInspector]
    public Subtitle reference;
    [HideInInspector]
    public float minTime;
    [HideInInspector]
    public float maxTime;

    /// <summary>
    /// 试听
    /// </summary>
    [SerializeField]
    private Button applyTimeCalculate;

    /// <summary>
    /// TTS
    /// </summary>
    [SerializeField]
    private Button tts;

    /// <summary>
    /// 是否在播放预览
    /// </summary>
    [SerializeField]
    private Button tts_prev;
    [SerializeField]
    private Button tts_prev_stop;
    [SerializeField]
    private Button tts_split;
    [SerializeField]
    private Button tts_autoParam;

    private int ttsCaretPosition;

    protected override void Start()
    {
        delete.onClick.AddListener(deleteButtonClicked);
        createBefore.onClick.AddListener(createItemBeforeClicked);
        txtInput.onValueChanged.AddListener(txtInputeChanged);
        txtInput.onEndEdit.AddListener(txtInputSubmitValue);
        applyTimeCalculate.onClick.AddListener(tryApplyTimeDetails);
        tts_prev.onClick.AddListener(playSourceIfItExist);
        tts_prev_stop.onClick.AddListener(stopPlaySourceIfItExist);
        tts_prev_stop.gameObject.SetActive(false);
        tts_autoParam.onClick.AddListener(toSplitTTSByContentParagraph);
    }



    /// <summary>
    /// The caret is recorded each frame while the field has focus; Shift+Return while focused
    /// forwards a request to the parent drawer.
    /// </summary>
    private void Update()
    {
        if (txtInput.isFocused)
        {
            this.ttsCaretPosition = txtInput.caretPosition;
            if (UserInputUtility.Shift && UserInputUtility.GetDown(KeyCode.Return))
            {
                GetComponentInParent<HiePropertties_SubtitleDrawer>()?.SendCreateNewAnInput();
            }
        }

    }

    private void ResetPreviewClipStatus(bool isPlaying = false)
    {
        tts_prev.gameObject.SetActive(!isPlaying);
        tts_prev_stop.gameObject.SetActive(isPlaying);
    }

    private Func<bool> stopPreviewCallback;

    /// <summary>
    /// Seeks to the subtitle start and captures its end in a local, so the stop check keeps that
    /// end even if the subtitle is edited during preview; the play button is swapped for the stop
    /// button.
    /// </summary>
    private void playSourceIfItExist()
    {

        Player.Seek(reference.start);
        var stopTime = reference.end;
        EvravelDebug.LogWarning(string.Format("Preview start while {0} - {1}",reference.start,reference.end));
        // Preview ends when this callback runs and the player time has passed the end; the
        // stop button ends it at once.
        stopPreviewCallback = () =>
        {
            var res = Player.Time.time >= stopTime;
            if (res)
            {
                ResetPreviewClipStatus(false);
                stopPreviewCallback = null;
            }
            return res;
        };

        ResetPreviewClipStatus(true);
    }


    /// <summary>
    /// Dropping the callback ends the preview without waiting for the end time.
    /// </summary>
    private void stopPlaySourceIfItExist()
    {
        stopPreviewCallback = null;
        ResetPreviewClipStatus(false);
    }

    private void toSplitTTSByContentParagraph()
    {
    }

    private float GetPreferTimeForCurrent()
    {
        return computeStringSpeechDaration(txtInput.text);
    }

    /// <summary>
    /// 尝试适应从当前文本框里读取出内容，并根据文本估算本来要花费的时长自动计算并且调整
    /// 当前块和下一块的坐标
    /// </summary>
    private void tryApplyTimeDetails()
    {
        // The new end is start plus the estimate, e.g. start 4 with a 1.59 s estimate gives 5.59.
        var targetTime = computeStringSpeechDaration(txtInput.text);
        var timeTimeSpan = reference.start + targetTime;
        ForceSetClipNewEnd(timeTimeSpan);
    }

    /// <summary>
    /// 对当前块进行调整，调整后的结尾梅尼提尼该块的时间.
    /// </summary>
    /// <param name="end"></param>
    private void ForceSetClipNewEnd(float end)
    {
        dataDirty();
        ParentRedraw();
    }

    private void txtInputSubmitValue(string subtitleText)
    {
        makeStringChangedRecord();
        txtInputeChanged(subtitleText);
    }
    private void makeStringChangedRecord()
    { 
        

    }

    private void txtInputeChanged(string subtitleText)
    {
        // Trailing whitespace is dropped before the text is stored in the subtitle, so typed
        // content is kept without it.
        subtitleText = subtitleText.TrimEnd();
        UptateTTSTipsText(subtitleText);
        reference.content = subtitleText;
        dataDirty();
    }

    private void UptateTTSTipsText(string subtitleText)
    {
        computeStringSpeechDaration(subtitleText);
    }

    /// <summary>
    /// 这种方法不可靠，但至少能让文本<--贴近-->配音
    /// </summary>
    /// <param name="arg"></param>
    /// <returns></returns>
    private float computeStringSpeechDaration(string arg) {
        // The character count is taken before trailing punctuation is trimmed, and only pause
        // marks left inside the text are counted. For "ab，cd。" the length is 6 and the trim gives
        // "ab，cd" with one pause, so (6×0.33 + 1×0.67)×0.6 = 1.59 s; null or empty gives 0.
        if (string.IsNullOrEmpty(arg)) return 0;
        int nonPauseStringLength = arg.Length;
        // ： 。，？！、；
        string stopPauseOnTimeChecking = "[：。，？！、；“”‘’]";
        arg = arg.TrimEnd(stopPauseOnTimeChecking.ToArray());
        int pauseStringCount = Regex.Matches(arg, stopPauseOnTimeChecking).Count;
        return (((nonPauseStringLength * 0.33f) + (pauseStringCount * 0.67f)) * 0.6f);
    }

    private void createItemBeforeClicked()
    {

    }

    public void OnInstantiate()
    {
        EvravelDebug.NotImplementedException();
    }

    /// <summary>
    /// Stores the lower and upper bounds the parent drawer computed from the neighbouring
    /// subtitles.
    /// </summary>
    internal void SetTimeClamp(float min, float max)
    {
        this.minTime = min;
        this.maxTime = max;
    }

    private void deleteButtonClicked()
    {

    }

    private void ParentRedraw()
    {
        GetComponentInParent<HiePropertties_SubtitleDrawer>()?.Refresh();
    }

    private void dataDirty()
    {
    }

    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        gameObject.SetActive(false);
        reference = null;
    }

    /// <summary>
    /// On the first call the visibility controller is obtained through EvravelHelper.RawComponent,
    /// bound to this row and registered with the parent layout; later calls reuse it and only
    /// update the sort index, so rows sort by subtitle number.
    /// </summary>
    internal void SetParagraph(Subtitle line)
    {
        reference = line;
        if (visibleCtrl ==null)
        {
            this.m_Visible =  EvravelHelper.RawComponent<HiePropertties_SubtitleDrawerClipVisible>(this);
            this.visibleCtrl = m_Visible;
            m_Visible.Init(this);
            Parent.Register(this);
        }
        m_Visible.SubtitleIndex = line.index;
        string content = line.content;
        txtInput.text = content.Trim();
        UptateTTSTipsText(txtInput.text);

        indexDisplay.text = string.Format("# {0}", line.index);
        // The duration label is optional; it shows end minus start, unrounded.
        if (txt)
            txt.text = string.Format(" 共{0}秒", line.end - line.start);
    }

    private HiePropertties_SubtitleDrawerClipVisible m_Visible;
}
