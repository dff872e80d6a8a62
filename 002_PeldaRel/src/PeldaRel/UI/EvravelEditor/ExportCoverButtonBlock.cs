/*
 * Shows a cover choice: a placeholder until a picture is picked, then the loaded picture with
 * rounded corners, plus a duration text and a delete button. SetImage loads the file
 * asynchronously. When the load completes, it switches the visuals and reports the picture to the
 * export panel's cover suggestion block; DeleteCover undoes both. Pointer enter and exit show a
 * mask, and swap the duration for the delete button only while a picture is shown. Clicks are
 * re-raised on unityEvent for the owning ExportCoverButton.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Core;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/ExportCoverButtonBlock")]
    public class ExportCoverButtonBlock : Interactable
    {
        [SerializeField] Image cover;
        [SerializeField] Image defaultCover;
        [SerializeField] Image rectMask;
        [SerializeField] Image bgBox;
        [SerializeField] Image time;
        [SerializeField] Text label;
        [SerializeField] Text timeText;
        [SerializeField] Button button;
        [SerializeField] Button delete;
        [SerializeField] GameObject tip;
        Material material;
        public UnityEvent unityEvent = new UnityEvent();
        protected override void OnEnable()
        {
            // Until the editor reports ready, the duration text is left as it is. After that, each
            // enable redraws it from Player.CaptureMaxLength.
            if(!PeldaRelEditor.isEditorReady)
                return;
            drawTime(Player.CaptureMaxLength);
        }

        protected override void Start() {
            base.Start();
            button.onClick.AddListener(OnButtonClick);
            delete.onClick.AddListener(DeleteCover);
        }

        internal void SetImage(string path)
        {
            if (File.Exists(path))
            {
                // The placeholder is hidden at once, but the picture appears only when the request
                // completes, so the area can briefly show neither.
                defaultCover.gameObject.SetActive(false);
                UnityWebRequest request = UnityWebRequestTexture.GetTexture(path);
                request.SendWebRequest().completed += (AsyncOperation ao) =>
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(request);
                    Rect rect = new Rect();
                    rect.position = Vector2.zero;
                    rect.size = new Vector2(texture.width, texture.height);
                    // The rect covers the whole texture and the pivot is its bottom-left corner.
                    Sprite sprite = Sprite.Create(texture, rect, Vector2.zero);
                    cover.sprite = sprite;
                    // Created once per block and reused for every later picture.
                    if(!material)
                        material = ResMgr.CreateRoundedUIMaterial(6f, 246f, 138f);
                    cover.material = material;
                    cover.gameObject.SetActive(true);
                    tip.SetActive(false);
                    SetArgs("点击修改封面");
                    PeldaRelEditor.Editor.UI.ExportPanel.coverSuggestion.suggestionBlock.SetCoverInfo(path, texture);
                };
            }
        }
        private void OnButtonClick() {
            unityEvent.Invoke();
        }

        private void DeleteCover() {
            cover.sprite = null;
            cover.gameObject.SetActive(false);
            delete.gameObject.SetActive(false);
            defaultCover.gameObject.SetActive(true);
            time.gameObject.SetActive(true);
            tip.SetActive(true);
            SetArgs("点击选择封面");
            PeldaRelEditor.Editor.UI.ExportPanel.coverSuggestion.suggestionBlock.SetCoverInfo();
        }
        internal void SetArgs(string label) {
            this.label.text = label;
        }

        internal void drawTime(int value)
        {
            // Splits value by 60 and pads each part to two digits, e.g. 125 gives "02:05" and 3600
            // gives "60:00".
            string second = (value / 60).ToString();
            string minute = (value % 60).ToString();
            if (second.Length <= 1) { second = "0" + second; }
            if (minute.Length <= 1) { minute = "0" + minute; }
            this.timeText.text = second + ":" + minute;
        }
        internal void drawTime(Time time)
        {
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            rectMask.gameObject.SetActive(true);
            bgBox.gameObject.SetActive(true);
            // defaultCover is visible only while no picture is loaded. In that case hovering shows
            // the duration; otherwise it shows the delete button.
            if (defaultCover.isActiveAndEnabled)
            {
                delete.gameObject.SetActive(false);
                time.gameObject.SetActive(true);
            }
            else
            {
                time.gameObject.SetActive(false);
                delete.gameObject.SetActive(true);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            rectMask.gameObject.SetActive(false);
            bgBox.gameObject.SetActive(false);
            // Leaving resets to the duration view whether or not a picture is loaded.
            delete.gameObject.SetActive(false);
            time.gameObject.SetActive(true);
        }

        private class ExportEvent : UnityEvent { }
    }

}
