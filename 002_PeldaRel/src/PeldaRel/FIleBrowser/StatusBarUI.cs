/*
 * Bottom bar of the file browser. One of three Initialize overloads sets the mode and stores the
 * callback that receives the chosen path: open and save show the file-type dropdown and their
 * button, and folder selection hides the dropdown and shows the select button. Open, Save and
 * SelectFolder combine the search bar's current folder with the name field, check the disk, then
 * call the callback and close the browser. Names confirmed with Enter feed a five-entry history
 * dropdown, and two toggles set the list's viewing method through statusBar.
 */
using Sirenix.Utilities;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI;
using static UnityEngine.SceneManagement.SceneManager;
using TriLibCore.SFB;

namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// 文件浏览器状态栏
    /// 
    /// 功能：跳转路径历史记录，跳转路径，筛选文件，文件命名，确认保存，文件列表切换查看方式
    /// </summary>
    [Alias(prefabName = "FileBrowser/StatusBar")]
    internal class StatusBarUI : UIElement
    {
        /// <summary>
        /// 文件浏览器
        /// </summary>
        private FileBrowser fileBrowser;

        /// <summary>
        /// 状态栏
        /// </summary>
        internal StatusBar statusBar;

        /// <summary>
        /// 文件名输入框搜索历史下拉菜单
        /// </summary>
        [SerializeField]
        public Dropdown fileNameDropDown;

        /// <summary>
        /// 文件类型下拉菜单
        /// </summary>
        [SerializeField]
        public Dropdown fileTypeDropdown;

        /// <summary>
        /// 文件名搜索框
        /// </summary>
        [SerializeField]
        public InputField fileNameInputField;

        /// <summary>
        /// 文件名搜索框刻度
        /// </summary>
        [SerializeField]
        private RectTransform fileNameInputFieldRT;

        /// <summary>
        /// 文件名下拉搜索历史模板
        /// </summary>
        [SerializeField]
        private RectTransform template;

        /// <summary>
        /// 取消
        /// </summary>
        [SerializeField]
        private Button cancel;

        /// <summary>
        /// 打开文件
        /// </summary>
        [SerializeField]
        private Button open;

        /// <summary>
        /// 保存文件
        /// </summary>
        [SerializeField]
        private Button save;

        /// <summary>
        /// 选择文件
        /// </summary>
        [SerializeField]
        private Button select;

        
        [SerializeField]
        private Toggle detail;

        [SerializeField]
        private Toggle largeIcon;

        // 记录新文件夹路径
        internal string selectedFolderPath;

        // 文件路径
        private string savePath;

        // 文件筛选格式
        private List<string> extensions = new List<string>();

        // 搜索框中的搜索历史
        private List<string> searchHistory = new List<string>();

        // 保存文件回调
        private OnFileBrowserConfirmFile callback;

        // 输入框是否聚焦
        private bool isFocused;

        protected override void Start()
        {
            // fileBrowser is read by Update and by every button handler, so those rely on Start
            // having run.
            fileBrowser = GlobalCanvas.Singleton.fileBrowser;

            // 监听 Dropdown 成员点击事件
            fileNameDropDown.onValueChanged.AddListener(SelectFileName);
            fileTypeDropdown.onValueChanged.AddListener(SelectFileType);
            open.onClick.AddListener(Open);
            save.onClick.AddListener(Save);
            select.onClick.AddListener(SelectFolder);
            cancel.onClick.AddListener(Cancel);
            detail.onValueChanged.AddListener(OnSwitchDetail);
            largeIcon.onValueChanged.AddListener(OnSwitchLargeIcon);

            // 适配搜索框宽度
            float width = fileNameInputField.GetComponent<RectTransform>().rect.width;
            // The history template is stretched left to the search field's width less 20, so a
            // 300-wide field gives an offsetMin of (-280, 20), and its height is set to 150.
            template.offsetMin = new Vector2(-(width - 20), 20f);
            template.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 150f);

        }

        /// <summary>
        /// 键盘输入
        /// </summary>
        private void Update()
        {
            // isFocused holds the focus seen on an earlier frame, so this check still sees the
            // field even after Enter ends editing. One Enter with a non-empty name runs the action
            // for the browser's mode.
            if (Input.GetKeyDown(KeyCode.Return) && isFocused && !string.IsNullOrWhiteSpace(fileNameInputField.text))
            {
                if (fileBrowser.FileBrowserMode == FileBrowserMode.ClickFile)
                {
                    Open();
                }
                else if (fileBrowser.FileBrowserMode == FileBrowserMode.SaveFile)
                {
                    Save();
                }
                else if (fileBrowser.FileBrowserMode == FileBrowserMode.SelectFolder)
                {
                    SelectFolder();
                }
                // The name is recorded after any of the three actions, even when the action
                // stopped at a message box.
                RecordSearchHistory(fileNameInputField.text);
                isFocused = false;
            }
            else
            {
                isFocused = fileNameInputField.isFocused;
            }


        }



        /// <summary>
        /// 初始化
        /// 打开文件模式
        /// </summary>
        /// <param name="extensions"></param>
        internal void Initialize(ExtensionFilter[] extensions, OnFileBrowserConfirmFile callback)
        {
            this.callback = callback;

            // Open and save modes pull the name field's right edge in by 232 units while the type
            // dropdown is shown; folder mode sets it to zero and hides the dropdown.
            fileNameInputFieldRT.offsetMax = new Vector2(-180-52, 0);
            fileTypeDropdown.gameObject.SetActive(true);
            InitializeFileFilter(extensions);
            select.gameObject.SetActive(false);
            save.gameObject.SetActive(false);
            open.gameObject.SetActive(true);
        }

        /// <summary>
        /// 初始化
        /// 文件保存模式
        /// </summary>
        /// <param name="defaultName">文件名码认值</param>
        /// <param name="extensions">支持的文件扩展名</param>
        /// <param name="callback">回调函数</param>
        internal void Initialize(string defaultName, ExtensionFilter[] extensions, OnFileBrowserConfirmFile callback)
        {
            this.callback = callback;

            fileNameInputFieldRT.offsetMax = new Vector2(-180-52, 0);
            // Of the three modes, only save mode prefills the name field.
            fileNameInputField.text = defaultName;
            fileTypeDropdown.gameObject.SetActive(true);
            InitializeFileFilter(extensions);
            select.gameObject.SetActive(false);
            open.gameObject.SetActive(false);
            save.gameObject.SetActive(true);
        }

        /// <summary>
        /// 初始化
        /// 文件夹选择模式
        /// </summary>
        /// <param name="callback">回调函数</param>
        internal void Initialize(OnFileBrowserConfirmFile callback)
        {
            this.callback = callback;

            fileNameInputFieldRT.offsetMax = Vector2.zero;
            fileTypeDropdown.gameObject.SetActive(false);
            open.gameObject.SetActive(false);
            save.gameObject.SetActive(false);
            select.gameObject.SetActive(true);
        }


        /// <summary>
        /// 初始化文件格式列表
        /// </summary>
        /// <param name="extensionFilters"></param>
        private void InitializeFileFilter(ExtensionFilter[] extensionFilters)
        {
            fileTypeDropdown.gameObject.SetActive(true);

            fileTypeDropdown.options.Clear();
            for (int i = 0; i < extensionFilters.Length; i++)
            {
                // 生成字符串类型的文件后缀拼接
                string extensions = string.Join(";", extensionFilters[i].Extensions);

                // Each option reads Name(ext;ext), for example Models(x;y). GetExtension parses
                // this text back, so both must keep the same format.
                Dropdown.OptionData optionData = new Dropdown.OptionData(extensionFilters[i].Name + "(" + extensions + ")");
                fileTypeDropdown.options.Add(optionData);
            }

            // SetValueWithoutNotify avoids firing SelectFileType and a redraw during setup. The
            // caption is written directly because GetExtension reads the caption rather than the
            // index.
            fileTypeDropdown.SetValueWithoutNotify(0);
            fileTypeDropdown.captionText.text = fileTypeDropdown.options[0].text;
        }

        /// <summary>
        /// 根据文件路径设置文件命名输入框的值
        /// </summary>
        /// <param name="path"></param>
        internal void SetFileNameInputField(string path)
        {
            // Only the name without its extension is shown, so D:\a\scene.x gives scene.
            string name = Path.GetFileNameWithoutExtension(path);
            fileNameInputField.text = name;
        }

        /// <summary>
        /// 查找当前路径下同名文件是否存在
        /// 存在则将其路径设为当前路径
        /// </summary>
        /// <param name="key">文件名</param>
        /// <returns>文件是否已存在</returns>
        private bool SearchFile(string key)
        {
            bool exists = false;

            // The field text is compared against each file name while key is what gets recorded;
            // the first match stops the loop and returns true.
            DirectoryInfo directoryInfo = new DirectoryInfo(fileBrowser.searchBarControl.searchBarUI.GetCurFolderPath());
            var files = directoryInfo.GetFiles();

            foreach (FileInfo file in files)
            {
                if (file.Name.Equals(fileNameInputField.text))
                {
                    exists = true;
                    RecordSearchHistory(key);
                    break;
                }
            }

            return exists;
        }

        /// <summary>
        /// 将搜索记录储存
        /// </summary>
        /// <param name="key"></param>
        private void RecordSearchHistory(string key)
        {
            // The history holds at most five names, oldest first. A repeated name moves to the
            // end, and a sixth name drops the oldest: [a,b,c,d,e] plus f gives [b,c,d,e,f].
            if (searchHistory.Contains(key))
            {
                searchHistory.Remove(key);
                searchHistory.Add(key);
            }
            else if (searchHistory.Count < 5)
            {
                searchHistory.Add(key);
            }
            else
            {
                searchHistory.RemoveAt(0);
                searchHistory.Add(key);
            }

            // Reversing around AddOptions lists the dropdown newest first (f, e, d, c, b) while
            // the stored order stays oldest first.
            searchHistory.Reverse();
            fileNameDropDown.ClearOptions();
            fileNameDropDown.AddOptions(searchHistory);
            searchHistory.Reverse();
        }

        /// <summary>
        /// 选择下来菜单的文件名
        /// </summary>
        /// <param name="index"></param>
        private void SelectFileName(int index)
        {
            // Choosing a history entry only fills the name field; nothing is opened or saved.
            fileNameInputField.text = fileNameDropDown.options[index].text;
        }

        /// <summary>
        /// 选择下拉菜单的文件类型
        /// </summary>
        /// <param name="index">下拉菜单索引</param>
        private void SelectFileType(int index)
        {
            // The index is not used: the dropdown's caption already shows the new choice, and
            // GetExtension reads it to redraw the current folder with that filter.
            string path = fileBrowser.filePathList.filePathListUI.curPath;
            fileBrowser.fileProfileList.DrawList(path, GetExtension());

        }

        /// <summary>
        /// 获取文件后缀
        /// </summary>
        /// <returns>时间类型的后缀格式列表</returns>
        internal List<string> GetExtension()
        {
            string text = fileTypeDropdown.captionText.text;
            // Takes the text between the first ( and the first ). In Models(x;y) the ( is at 6 and
            // the ) at 10, so the 3 characters from 7 give x;y, which is split into x and y.
            int index = text.IndexOf(")") - text.IndexOf("(") - 1;
            string extensionText = text.Substring(text.IndexOf("(") + 1, index);
            extensions.Clear();
            extensions.AddRange(extensionText.Split(';'));
            // The same list instance is cleared and refilled on every call, so a caller holding an
            // earlier result sees the new contents.
            return extensions;


        }

        /// <summary>
        /// 打开文件
        /// 按下打开按钮
        /// 按下键盘回车键
        /// </summary>
        private void Open()
        {
            // 是否选择了文件夹
            if (!string.IsNullOrWhiteSpace(selectedFolderPath))
            {
                // A folder recorded in selectedFolderPath takes priority: it is opened in the
                // browser, and the callback is not called.
                GlobalCanvas.Singleton.fileBrowser.OpenFolder(selectedFolderPath);
                return;
            }
            // 判断文件是否存在
            if (!string.IsNullOrWhiteSpace(fileNameInputField.text))
            {
                string curFolderPath = fileBrowser.searchBarControl.searchBarUI.GetCurFolderPath();

                string filePath = Path.Combine(curFolderPath, fileNameInputField.text);

                // Only an existing file is accepted; an empty name field does nothing at all.
                if (!File.Exists(filePath))
                {
                    GlobalCanvas.MessageBox("打开文件", fileNameInputField.text + "\n路径不存在\n请检查路径是否正确，然后重试");
                    return;
                }

                OpenFile(filePath);
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        internal void OpenFile(string path)
        {
            // The callback receives the full path before the browser closes.
            callback(path);
            GlobalCanvas.Singleton.fileBrowser.CloseFileBrowser();
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        internal void Save()
        {

            //名称为空
            if (string.IsNullOrWhiteSpace(fileNameInputField.text)) return;




            //保存路径
            savePath = fileBrowser.searchBarControl.searchBarUI.GetCurFolderPath();
            // savePath is kept in a field because OnNameConflict needs it after the user answers.
            savePath = Path.Combine(savePath, fileNameInputField.text);

            //后缀格式是否符合规范
            bool extensionMatches = false;
            // GetExtension refreshes the extensions field that the loop reads.
            GetExtension();
            foreach (string extension in extensions)
            {
                if (Path.GetExtension(savePath) == extension)
                {
                    extensionMatches = true;
                    break;
                }
            }

            //文件格式不符合规范
            if (!extensionMatches)
            {
                // When the extension matches no filter, the last extension is replaced with the
                // first filter's, so scene.tmp becomes scene followed by extensions[0]; a name
                // without an extension just has it appended.
                string path = Path.GetDirectoryName(savePath);
                string fileName = Path.GetFileNameWithoutExtension(savePath);
                savePath = Path.Combine(path, fileName + extensions[0]);

            }

            Save(savePath);
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        internal void Save(string savePath)
        {
            //文件存在
            if (HasSameFileName(savePath))
            {
                // On a name clash the yes/no box decides later through OnNameConflict, and the
                // browser stays open until then.
                GlobalCanvas.MessageBoxYesNo
                (
                    "此位置已包含文件“" + fileNameInputField.text + "”，是否覆盖文件？",
                    OnNameConflict,
                    "命名冲突"
                );

            }
            else
            {
                callback(savePath);
                GlobalCanvas.Singleton.fileBrowser.CloseFileBrowser();
            }


        }

        /// <summary>
        /// 文件命名冲突
        /// </summary>
        /// <param name="value"></param>
        private void OnNameConflict(bool value)
        {
            // 覆盖文件
            if (value)
            {
                // Only a yes overwrites; a no leaves the browser open so another name can be
                // entered.
                callback(savePath);
                GlobalCanvas.Singleton.fileBrowser.CloseFileBrowser();
            }
        }

        /// <summary>
        /// 查看路径下是否存在同名文件
        /// </summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        private bool HasSameFileName(string savePath)
        {
            string fileName = Path.GetFileName(savePath);
            // Directory.GetFiles lists files only, so a folder with the same name is not a clash;
            // names are compared as exact strings.
            string[] fileEntries = Directory.GetFiles(Path.GetDirectoryName(savePath));
            for (int i = 0; i < fileEntries.Length; i++)
            {
                string curFileName = System.IO.Path.GetFileName(fileEntries[i]);
                if (fileName == curFileName) return true;
            }

            return false;
        }

        /// <summary>
        /// 选择文件夹
        /// </summary>
        private void SelectFolder()
        {
            // 获取当前文件夹路径
            string curFolderPath = fileBrowser.searchBarControl.searchBarUI.GetCurFolderPath();

            // 拼接文件输入框路径
            if (fileNameInputField.text != Path.GetFileNameWithoutExtension(curFolderPath))
            {
                // When the field differs from the current folder's own name, it is treated as a
                // subfolder. In D:\Work the text Work returns D:\Work itself, while Out must exist
                // as D:\Work\Out; an empty field combines back to the current folder.
                curFolderPath = Path.Combine(curFolderPath, fileNameInputField.text);
                if (!Directory.Exists(curFolderPath))
                {
                    GlobalCanvas.MessageBox("选择文件夹", fileNameInputField.text + "\n路径不存在\n请检查路径是否正确，然后重试");
                    return;
                }
            }

            callback(curFolderPath);
            GlobalCanvas.Singleton.fileBrowser.CloseFileBrowser();
            EvravelDebug.LogError($"保存文件到{curFolderPath}");
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            // Closes the browser without calling the callback.
            GlobalCanvas.Singleton.fileBrowser.CloseFileBrowser();
        }

        /// <summary>
        /// 监听以详细信息切换查看方式
        /// </summary>
        /// <param name="isOn"></param>
        private void OnSwitchDetail(bool isOn)
        {
            // Only a toggle turning on acts; any off callback is ignored, for both toggles.
            if (isOn)
            {
                statusBar.SetViewingMethod(FileViewingMethod.DetailedInformation);
            }
        }

        /// <summary>
        /// 监听以大图标切换查看方式
        /// </summary>
        /// <param name="isOn"></param>
        private void OnSwitchLargeIcon(bool isOn)
        {
            if (isOn)
            {
                statusBar.SetViewingMethod(FileViewingMethod.LargeIcon);
            }
        }
    }
}
