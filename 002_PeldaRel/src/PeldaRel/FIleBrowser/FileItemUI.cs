/*
 * Shared base for one entry in the file list, used by the large-icon and detailed views. A
 * subclass fills the fields in Initialize from a FileSystemInfo. The list calls SelectFile,
 * DeselectFile and RenameFile on an item by path, and left clicks travel from its FileItemButton
 * through OnPointerDown back to the list. Renaming swaps the label for an input field, and when
 * editing ends the entry is moved on disk. Items are pooled, so one object shows many different
 * entries over its lifetime.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI;
using Image = UnityEngine.UI.Image;
using InputField = UnityEngine.UI.InputField;

namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// 文件项接口
    /// 
    /// 功能：大图标和详细信息的共用功能抽象
    /// </summary>
    internal abstract class FileItemUI : Interactable, IObjectPoolObject
    {
        /// <summary>
        /// 父类文件列表
        /// </summary>
        internal FileProfileListUI parent;

        /// <summary>
        /// Child button that receives the raw press and carries the selected look used by
        /// SelectFile and DeselectFile.
        /// </summary>
        [SerializeField]
        protected FileItemButton fileItemButton;

        /// <summary>
        /// 图标
        /// </summary>
        [SerializeField]
        protected Image icon;

        /// <summary>
        /// 名称文字
        /// </summary>
        [SerializeField]
        protected Text nameText;

        /// <summary>
        /// 重命名输入框
        /// </summary>
        [SerializeField]
        protected InputField nameInputField;

        /// <summary>
        /// 文件（夹）信息
        /// </summary>
        protected FileSystemInfo fileSystemInfo;

        /// <summary>
        /// 文件夹信息
        /// </summary>
        protected DirectoryInfo directoryInfo;

        /// <summary>
        /// 文件信息
        /// </summary>
        protected FileInfo fileInfo;

        /// <summary>
        /// 存储完整路径
        /// </summary>
        protected string fullName;

        /// <summary>
        /// 初始化文件项
        /// </summary>
        /// <param name="position">显示位置</param>
        /// <param name="fileSystemInfo">文件（夹）信息</param>
        internal abstract void Initialize(Vector2 position, FileSystemInfo fileSystemInfo);

        /// <summary>
        /// 完整名称
        /// </summary>
        internal virtual string FullName 
        {
            get
            {
                // Holds the path set in Initialize, or the new path after a successful rename.
                return fullName;
            }
        }

        /// <summary>
        /// 对象池实例化
        /// </summary>
        public virtual void OnInstantiate()
        {
            EvravelDebug.Log("实例化了一个文件项目");
        }

        /// <summary>
        /// 对象池取出对象
        /// </summary>
        public virtual void Prepare()
        {
            // Prepare shows a pooled item again and Recycle hides it, so each use of an item is
            // bracketed by the two.
            gameObject.SetActive(true);
        }

        /// <summary>
        /// The listener is registered once per component, so a pooled item keeps the same listener
        /// for every entry it later shows.
        /// </summary>
        protected override void Start()
        {
            // 文件名输入框添加监视结束输入
            nameInputField.onEndEdit.AddListener(OnConfirmRenameFile);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            //鼠标左键按下
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                base.OnPointerDown(eventData);
                // Selection is keyed by FullName, which follows renames before the list is redrawn.
                parent.OnPointerDown(FullName);
            }
        }

        /// <summary>
        /// 选中文件
        /// </summary>
        internal void SelectFile()
        {
            fileItemButton.Select();
        }

        /// <summary>
        /// 取消选中文件
        /// 
        /// 实现：先将按钮的交互性设置成不可交互，
        /// 再设置成可交互，可强制取消掉箭头按钮的选中状态
        /// </summary>
        internal void DeselectFile()
        {
            fileItemButton.Deselect();
        }

        /// <summary>
        /// 显示重命名输入框
        /// </summary>
        internal void RenameFile()
        {

            // The label is hidden, and the field is shown, selected and activated so that typing
            // starts at once.
            nameText.gameObject.SetActive(false);
            nameInputField.gameObject.SetActive(true);
            nameInputField.Select();
            nameInputField.ActivateInputField();
        }

        /// <summary>
        /// 监听文件重命名输入确认
        /// 
        /// 实现：使用系统自动移动实现文件的重命名功能，
        /// 使用文件重命名实现文件的移动功能
        /// </summary>
        /// <param name="text"></param>
        private void OnConfirmRenameFile(string text)
        {
            //隐藏输入框
            nameText.gameObject.SetActive(true);
            // onEndEdit fires both on submit and on losing focus, so either one ends renaming and
            // brings the label back.
            nameInputField.gameObject.SetActive(false);


            // 获取全名路径
            string fullPath = Path.GetDirectoryName(fullName);
            string preName = Path.GetFileName(fullName);
            // Example: fullName C:\a\b.txt and text c.txt give fullPath C:\a, preName b.txt and
            // curPath C:\a\c.txt; an empty text combines to the folder C:\a itself, which exists,
            // so it ends in the message box below.
            string curPath = Path.Combine(fullPath, text);


            // 文件名没有改动
            if (preName == text) return;



            //目标文件夹或文件是否存在
            if (File.Exists(curPath) || Directory.Exists(curPath))
            {
                // The existing entry is left alone and fullName keeps the old path.
                GlobalCanvas.MessageBox("重命名", curPath + "\n文件或文件夹已存在\n请检查文件名是否正确，然后重试");
                return;
            }

            // directoryInfo is set only for folders, so this test chooses between a directory move
            // and a file move.
            if (directoryInfo != null)
            {
                Directory.Move(fullName, curPath);
            }
            else
            {
                File.Move(fullName, curPath);
            }

            // Updating fullName makes FullName, and with it the list's selection and the next
            // rename, point at the moved entry.
            fullName = curPath;

            nameText.text = text;

        }

        /// <summary>
        /// 回收文件项
        /// </summary>
        public virtual void Recycle()
        {
            gameObject.SetActive(false);
        }
    }
}
