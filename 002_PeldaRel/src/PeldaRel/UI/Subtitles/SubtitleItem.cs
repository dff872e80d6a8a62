/*
 * One row of the subtitle list. It shows a subtitle's text, grows its height to fit, and reports
 * its button presses through public callbacks that carry its index. Start wires the buttons and
 * creates empty data when none was set. SetDate replaces the data and text. Both paths call
 * RefreshItem, which resizes the row and stores the height back into the data.
 */
namespace PeldaRel.UI.Subtitles
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using PeldaRel.UI.Setting;
    using UnityGUIFramework.Core;

    [Alias(prefabName = "EditorUI/SubtitlesUI/SubtitleItem")]
    public class SubtitleItem : UIElement
    {
        [SerializeField] private int index; //字幕序列号
        [SerializeField][TextArea(3, 10)] private string contentText;
        [SerializeField] private float startTime;
        [SerializeField] private float duration;
        [SerializeField] private RectTransform rect;
        [SerializeField] private Text content;
        [SerializeField] private SettingIconChangeButton play; //播放按钮
        [SerializeField] private SettingIconButton segmentation; //分割按钮
        [SerializeField] private SettingIconButton add;          //添加按钮
        [SerializeField] private SettingIconButton speech;       //AI配音按钮
        [SerializeField] private SettingIconButton delete;          //删除按钮
        [SerializeField] private SettingIconButton addBtn;          //添加按钮
        public Action<int, string, string> segmentationClick;
        public Action<int> addClick;
        public Action<int, string> speenchClick;
        public Action<int> deleteClick;
        public Action<int, bool> playClick;
        private SubtitleItemData data;
        /// <summary>
        /// Height of the row without text; the text's preferred height is added to it.
        /// </summary>
        private float originHeight = 87;
        protected override void Start()
        {
            base.Start();
            content.text = contentText;
            play.OnClick = OnPlayClick;
            segmentation.OnClick = OnSegmentationClick;
            add.OnClick = OnAddClick;
            delete.OnClick = OnDeleteClick;
            // Both add buttons trigger the same addClick callback.
            addBtn.OnClick = OnAddClick;
            speech.OnClick = speechButtonClick;
            // Gives RefreshItem an object to write Height into when SetDate was not called before
            // Start.
            if (data == null) data = new SubtitleItemData();

            RefreshItem();
        }

        private void speechButtonClick()
        {
            EvravelDebug.LogError("speech");
            GlobalCanvas.Singleton.SubtitlesPanel.OpenSubtitleDubbingPanel();
        }

        public void SetDate(SubtitleItemData data)
        {
            this.data = data;
            contentText = data.Text;
            content.text = contentText;
            RefreshItem();
        }

        private void RefreshItem()
        {
            var h = content.preferredHeight;
            // With a preferred text height of 40 the row becomes 127 tall and data.Height stores
            // 127; the int cast cuts off fractional heights.
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, h + originHeight); //内容撑开当前item高度
            data.Height = (int)rect.sizeDelta.y;
        }
        private void OnPlayClick()
        {
            // Passes the play button's current selection state along with the index.
            playClick?.Invoke(index, play.isSelect);
        }

        private void OnSegmentationClick()
        {
            // The current text is passed as both string arguments.
            segmentationClick?.Invoke(index, contentText, contentText);
        }
        
        private void OnAddClick()
        {
            addClick?.Invoke(index);
        }

        private void OnDeleteClick()
        {
            deleteClick?.Invoke(index);
        }
    }
}
