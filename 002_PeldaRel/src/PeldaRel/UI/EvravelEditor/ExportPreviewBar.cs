/*
 * Shows an editable export file path with a button, and checks every path set on it. SetUrl
 * accepts only paths matching pathPattern and forces the current video type's extension. It writes
 * the result both to the field and to the owning ExportPreview. A rejected path shows a message,
 * and the previous path is restored.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Core;
using InputField = UnityEngine.UI.InputField;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/ExportPreviewBar")]
    public class ExportPreviewBar : UIElement
    {
        [SerializeField] private InputField path;
        [SerializeField] private Text buttonText;
        [SerializeField] private Button button;
        public UnityEvent unityEvent = new UnityEvent();
        internal ExportPreview exportPreview;
        /// <summary>
        /// Requires a root, a drive like C:\ (or / where the system has no drives), followed by
        /// separated names of word characters, CJK letters, spaces and a set of punctuation.
        /// </summary>
        const string pathPattern = @"^([a-zA-Z]:\\|/)([-\u4e00-\u9fa5\w\s.()~!@#$%^&()\[\]{}+=]+[\\/]?)*$";
        /// <summary>
        /// Exposes the button's click event directly, alongside the unityEvent raised by OnClick.
        /// </summary>
        public Button.ButtonClickedEvent onClick => button.onClick;

        protected override void Start()
        {
            button.onClick.AddListener(OnClick);
            // Paths typed by hand are checked once editing ends, the same way as paths set from
            // code.
            path.onEndEdit.AddListener(SetUrl);
        }

        internal string GetSavePath() {
            return path.text;
        }

        internal void SetUrl(string path) {
            if (!Regex.Match(path, pathPattern).Success)
            {
                GlobalCanvas.MessageBox("视频保存路径不合法，请重新选择或输入！\n例：" + ExportPage.GetDefaultSaveLocating());
                // The owning ExportPreview still holds the last accepted path, so the field goes
                // back to it.
                this.path.text = exportPreview.Path;
                return; 
            }
            // Example with a type whose lowered name is mp4: "D:\out\clip.avi" and "D:\out\clip"
            // both become "D:\out\clip.mp4".
            string exportType = PeldaRelEditor.Editor.ExportEditor.Exportpage.GetVideoConfig().videoType.ToString().ToLower();
            if (!path.EndsWith(exportType))
            {
                var _dir = System.IO.Path.GetDirectoryName(path);
                var _fileName = System.IO.Path.GetFileNameWithoutExtension(path);
                path = System.IO.Path.Combine( _dir,_fileName + "." + exportType);
            }
        
            this.path.text = path;
            if(exportPreview != null){
                exportPreview.Path = path;
            } else {
                EvravelDebug.LogError("preview is null");
            }
        }


        private void OnClick() {
            unityEvent.Invoke();
        }

        internal void SetButtonText(string label) {
            print(label);
            buttonText.text = label;
        }

        private class ExportEvent : UnityEvent { }
    }

}
