/*
 * Drives one pooled row of the subtitle list, bound to a Subtitle through SetSubtitle and redrawn
 * by RefreshUI. Text edits only raise a flag. The next FixedUpdate copies the field into the
 * subtitle, sends it to the editor, and enables the divide button only while the text contains a
 * line break. The row's buttons pass the bound subtitle to the editor's subtitle operations, or
 * the row itself for play and pause. The pool shows and hides the row through Prepare and Recycle.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel.UI
{
    /// <summary>
    /// 字幕列表的每一行的预制体脚本
    /// </summary>
    internal class SubtitleListPanelLi : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IObjectPoolObject
    {
        [SerializeField] private Button play;
        [SerializeField] private Button stop;
        [SerializeField] private Button divideParagraph;
        [SerializeField] private Button add;
        [SerializeField] private Button tts;
        [SerializeField] private Button delete;
        [SerializeField] private Text durationLabel;
        [SerializeField] private Text indexLabel;
        [SerializeField] private InputField txtInputField;


        /// <summary>
        /// 左下角要插入的操作按钮
        /// </summary>
        [Header("功能区")]
        [SerializeField] private Button InsertAfter;
        [SerializeField] private Graphic InserIcon;


        private string panelId;
        private Subtitle clipData;

        /// <summary>
        /// Set by both edit events and cleared only while a subtitle is bound, so an edit made with
        /// no subtitle stays pending until one is.
        /// </summary>
        private bool isTextChanged;

        protected override void Start()
        {
            // The subtitles panel's name, passed as the key with every content update.
            panelId = GlobalCanvas.Singleton.SubtitlesPanel.name;
            // Both the end of an edit and every keystroke mark the text as changed. The write
            // waits for FixedUpdate, so several keystrokes between ticks send one update.
            txtInputField.onEndEdit.AddListener(CommitText);
            txtInputField.onValueChanged.AddListener(CommitText);
            play.onClick.AddListener(playClicked);
            stop.onClick.AddListener(pauseClicked);
            divideParagraph.onClick.AddListener(divideClicked);
            add.onClick.AddListener(insertBefore);
            tts.onClick.AddListener(OnClickTTS);
            delete.onClick.AddListener(deleteClicked);
            InsertAfter.onClick.AddListener(insertAfterThis);
        }

        private void FixedUpdate()
        {
            if (isTextChanged)
            {
                if (clipData != null)
                {
                    isTextChanged = false;
                    clipData.content = txtInputField.text;
                    PeldaRelEditor.Editor.Subtitles.SetSubtitleContent(panelId, clipData.content);
                }
            }

            MonitorSubtitleContent();
        }

        // 字幕拆分需要检查回车符
        private void MonitorSubtitleContent()
        {
            if (txtInputField.text.Contains("\n"))
            {
                divideParagraph.interactable = true;
            }
            else
            {
                divideParagraph.interactable = false;
            }
        }

        /// <summary>
        /// Binds the row and shows the subtitle's text. RefreshUI reads clipData, so a subtitle
        /// must be bound before it is called.
        /// </summary>
        internal void SetSubtitle(Subtitle subtitle)
        {
            clipData = null;

            txtInputField.text = subtitle.content;

            clipData = subtitle;
        }

        internal void RefreshUI()
        {
            txtInputField.text = clipData.content;

            durationLabel.text = StringHelper.GetTimeStringMS(clipData.start) + "/" +
                                 StringHelper.GetTimeStringMS(clipData.end);

            if (indexLabel)
            {
                // The index is zero-based but shown one-based, so index 0 displays as #1. The
                // label is optional and is skipped when absent.
                indexLabel.text = $"#{clipData.index + 1}";
            }

            // The GameObject name joins the subtitle's string form with its content shortened by
            // VisionHelper.Ellipsis to 12.
            name = string.Format("{0}. {1}", clipData, VisionHelper.Ellipsis(clipData.content, 12));
        }

        private void deleteClicked()
        {
            PeldaRelEditor.Editor.Subtitles.Remove(clipData);
        }

        private void OnClickTTS()
        {
            var area = GlobalCanvas.Singleton.SubtitlesPanel;
            area.SubtitleDubbingPanel.DubbingSubtitle = clipData;
            area.OpenSubtitleDubbingPanel();
        }

        private void insertBefore()
        {
            PeldaRelEditor.Editor.Subtitles.insertBefore(clipData);
        }

        private void divideClicked()
        {
            PeldaRelEditor.Editor.Subtitles.Divide(clipData);
        }

        private void insertAfterThis()
        {
            PeldaRelEditor.Editor.Subtitles.insertAfter(clipData);
        }

        /// <summary>
        /// Play and stop swap visibility so that only one shows. The editor receives this row, not
        /// the subtitle.
        /// </summary>
        private void pauseClicked()
        {
            play.gameObject.SetActive(true);
            stop.gameObject.SetActive(false);
            PeldaRelEditor.Editor.Subtitles.PausePreview(this);
        }

        private void playClicked()
        {
            play.gameObject.SetActive(false);
            stop.gameObject.SetActive(true);
            PeldaRelEditor.Editor.Subtitles.Preview(this);
        }

        // 鼠标悬浮，显示字幕的操作按钮
        public void OnPointerEnter(PointerEventData eventData)
        {
            InserIcon.gameObject.SetActive(true);
        }

        // 鼠标移出，隐藏字幕的操作按钮
        public void OnPointerExit(PointerEventData eventData)
        {
            InserIcon.gameObject.SetActive(false);
        }

        private void CommitText(string arg0)
        {
            isTextChanged = true;
        }

        public void OnInstantiate()
        {
        }

        /// <summary>
        /// The pool hooks change only activation. The bound subtitle stays until the next
        /// SetSubtitle.
        /// </summary>
        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }
    }
}
