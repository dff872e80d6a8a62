/*
 * Drives a modal box that reports a video export, first as a progress view and then as a success
 * or failure view with two option buttons. Progress, UpdateProgress and UpdateText push the
 * working view, and PrintResult stores two callbacks and switches to a result view. Both paths go
 * through updateState, which toggles every element at once. UpdateCloseButtonFunction decides the
 * Close button's behaviour: it asks for confirmation and cancels while the export runs, and simply
 * hides the box once it has finished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI;
using UnityGUIFramework.Core;

namespace PeldaRel
{

    /// <summary>
    /// 用于视频输出的那个页面的  控制类
    /// </summary>
    /// 只有是输出视频时 才会被打开
    /// 而且是 一次性实例化的 永久性使用

    [Alias(prefabName = "GlobalUI/VideoOuputMessagebox")]
    public class HalfStateProgressBoxUI : UIElement, IVideoOutputCharge
    {
        /// <summary>
        /// cancelBtnClick invokes onCancelClick before Cancel; either may be null.
        /// </summary>
        public Action onCancelClick { get; set; }
        [HideInInspector] public Action Cancel;
        [HideInInspector] public Action OptionA;
        [HideInInspector] public Action OptionB;


        #region Callback
        protected override void Start()
        {
            // Close gets no listener here; in this code only UpdateCloseButtonFunction wires it.
            cancel.onClick.AddListener(cancelBtnClick);
            opt1.onClick.AddListener(tryEnableOption1);
            opt2.onClick.AddListener(tryEnableOption2);
        }


        public void UpdateCloseButtonFunction(bool isExportFinish)
        {
            if (isExportFinish)
            {
                // Clearing first keeps repeated calls from stacking handlers, so exactly one close
                // behaviour is active.
                Close.onClick.RemoveAllListeners();
                Close.onClick.AddListener(Deactive);
            }
            else
            {
                Close.onClick.RemoveAllListeners();
                Close.onClick.AddListener(comfirmBoxCancel);
            }
        }


        void tryEnableOption2()
        {
            OptionB?.Invoke();
        }

        void tryEnableOption1()
        {
            OptionA?.Invoke();
        }

        void cancelBtnClick()
        {
            // Callbacks run before the box hides, so they still see it active.
            onCancelClick?.Invoke();
            Cancel?.Invoke();
            Deactive();
        }

        void comfirmBoxCancel()
        {
            // The callback gets the user's answer; a no leaves the box untouched.
            GlobalCanvas.MessageBoxYesNo(ExitComfirm, comfirm =>
             {
                 if (comfirm)
                 {
                     cancelBtnClick();
                 }
             },title:"关闭");
        }

        #endregion


        #region UI Apis
        void updateState(MessageBoxState state)
        {
            // Working shows the message, slider and cancel button. Success or Failure shows the
            // result text, both option buttons and the matching resultA or resultB marker.
            var isWorkState = state == MessageBoxState.Working;

            //head
            Close.gameObject.SetActive(true);
            resultA.gameObject.SetActive(state == MessageBoxState.Success);
            // The labels are read at switch time, e.g. Failure gives optText1 = OptionB1 and
            // optText2 = OptionB2.
            optText1.text = state == MessageBoxState.Success ? OptionA1 : OptionB1;
            optText2.text = state == MessageBoxState.Success ? OptionA2 : OptionB2;
            resultB.gameObject.SetActive(state == MessageBoxState.Failure);

            //body
            message.gameObject.SetActive(isWorkState);
            ProgressSlide.gameObject.SetActive(isWorkState);

            result.gameObject.SetActive(!isWorkState);
            opt1.gameObject.SetActive(!isWorkState);
            opt2.gameObject.SetActive(!isWorkState);
            cancel.gameObject.SetActive(isWorkState);
        }

        public void Progress(float progress, string msg)
        {
            // The whole visibility state is reapplied on every update, so a progress call after
            // PrintResult returns to the working view.
            updateState(MessageBoxState.Working);
            ProgressSlide.value = progress;

            message.text = msg;
            title.text = Title;
        }

        public void PrintResult(bool isSuccess, string message, Action opt1, Action opt2)
        {
            // Earlier callbacks are overwritten; a null argument makes that button do nothing,
            // since the invocation is null-conditional.
            OptionA = opt1;
            OptionB = opt2;

            result.text = message;
            updateState(isSuccess ? MessageBoxState.Success : MessageBoxState.Failure);
        }

        public void Prepare()
        {

        }

        public void Active()
        {
            gameObject.SetActive(true);
            GlobalCanvas.SetGreyBackgroundActive(true);
        }

        public void Deactive()
        {
            gameObject.SetActive(false);
        }

        #endregion

        #region Components
        [SerializeField] Text title;
        [SerializeField] Slider ProgressSlide;
        [SerializeField] Text message;
        [SerializeField] Text result;
        [SerializeField] RectTransform resultA;
        [SerializeField] RectTransform resultB;

        [SerializeField] Button cancel;
        [SerializeField] Button Close;

        [SerializeField] Button opt1;
        [SerializeField] Button opt2;
        [SerializeField] Text optText1;
        [SerializeField] Text optText2;

        /// <summary>
        /// These label strings are public and only read inside updateState, so changes take effect
        /// on the next state switch.
        /// </summary>
        [HideInInspector] public string OptionA1 = "打开位置";
        [HideInInspector] public string OptionA2 = "查看视频";
        [HideInInspector] public string OptionB1 = "取消";
        [HideInInspector] public string OptionB2 = "重新输出";
        [HideInInspector] public string Result = "视频输出结果是 ?";
        [HideInInspector] public string Title = "输出";

        [HideInInspector] public string ExitComfirm = "确定要取消渲染吗?关闭此信息将会结束渲染";


        /// <summary>
        /// These cache the last message and progress, so UpdateProgress and UpdateText each change
        /// one half while resending the other. Until UpdateText runs, the message passed on is
        /// null.
        /// </summary>
        string privatemsg;
        float privateprogress;
        public void UpdateProgress(float progress)
        {
            privateprogress = progress;
            Progress(privateprogress, privatemsg);
        }
        public void UpdateText(string message)
        {
            privatemsg = message;
            Progress(privateprogress, privatemsg);
        }
        #endregion
    }


}
