/*
 * Window for choosing an FBX file and starting its import. The path comes either from the browse
 * dialog or from text typed into the name field; the dialog also fills the name, format and size
 * texts. Import checks that the file exists, runs the scene import and hides the window. Disabling
 * the window clears the texts for the next opening.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Core;
using PeldaRel.FIleBrowser;
using InputField = UnityEngine.UI.InputField;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ImportUI/FBXImporter")]
    public class FBXImportWindowUI : Interactable
    {  
        [SerializeField] Button close;
        [SerializeField] Button browse;
        [SerializeField] Button import;
        [SerializeField] InputField fileName;
        [SerializeField] Scrollbar scrollbar;
        [SerializeField] Text format;
        [SerializeField] Text size;
        public RectTransform settings; 
        private string path;
        private bool isBrowse = false;
        protected override void Start()
        {
            close.onClick.AddListener(GlobalCanvas.Singleton.CloseFBXImportWindow);
            browse.onClick.AddListener(OnBrowse);
            import.onClick.AddListener(OnImport);
            fileName.onValueChanged.AddListener(OnSavePath);
        }
        protected override void OnDisable()
        {
            fileName.text = null;
            format.text = "格式: ";
            size.text = "大小: ";
        }
        /// <summary>
        /// While isBrowse is set, writes to the field are not taken as the path.
        /// </summary>
        private void OnSavePath(string text) {
            if(!isBrowse)
                path = text;
        }
        private void OnBrowse() {
            isBrowse = true;
            FileBrowserUtil.OpenFbxFile((string path)=>{
                if(!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                {
                    fileName.text = Path.GetFileNameWithoutExtension(path);
                    // Assigned after fileName.text, so the full path overwrites the bare name that
                    // the field change may have stored.
                    this.path = path;
                    FileInfo fileInfo = new FileInfo(path);
                    // Remove(0, 1) drops the leading dot, e.g. ".fbx" becomes "fbx". The size is
                    // in whole kilobytes, e.g. 204800 bytes gives 200kb.
                    format.text = "格式: " + fileInfo.Extension.Remove(0, 1);
                    size.text = string.Format("大小: {0}kb", fileInfo.Length / 1024);
                }
            });
            isBrowse = false;
        }

        private void OnImport() {
            if(!string.IsNullOrWhiteSpace(path) && File.Exists(path)) {
                Program.SafeRun(PeldaRelEditor.Editor.SceneRoot.UserImport_Fbx, path, "安全运行的时候发生了错误");
                gameObject.SetActive(false);
            } else {
                GlobalCanvas.MessageBox("文件路径有误，请重新输入");
            }
        }
    }
}
