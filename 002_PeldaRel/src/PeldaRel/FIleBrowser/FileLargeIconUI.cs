/*
 * Large-icon entry: Initialize places the pooled item at its grid position and fills it from one
 * file system entry, using the FileBrowser_Folder sprite for directories and FileBrowser_Logo for
 * files.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// 大图标浏览方式
    /// 
    /// 功能：以大图标形式显示文件，显示文件名与文件图标
    /// </summary>
    [Alias(prefabName = "FileBrowser/FileLargeIcon")]
    internal class FileLargeIconUI : FileItemUI {

        /// <summary>
        /// 内容图标
        /// </summary>
        [SerializeField]
        protected RawImage contentIcon;

        /// <summary>
        /// 显示文件列表
        /// 
        /// 实现：文件夹显示文件夹图标，文件显示Evravel图标
        /// </summary>
        /// <param name="position"></param>
        /// <param name="fileSystemInfo"></param>
        internal override void Initialize(Vector2 position, FileSystemInfo fileSystemInfo)
        {
            // The position comes from the list's grid and already includes the scroll offset.
            Rect.anchoredPosition = position;
            this.fileSystemInfo = fileSystemInfo;

            string text;

            //是文件夹
            if (fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
            {
                // The directory test uses the attribute flag. The other info object is set to null
                // because a pooled item may have shown the other kind of entry before, and the
                // rename code tells folders from files by directoryInfo.
                directoryInfo = new DirectoryInfo(fileSystemInfo.FullName);
                //入口
                fullName = directoryInfo.FullName;
                //置空
                fileInfo = null;

                contentIcon.gameObject.SetActive(false);
                icon.sprite = ResMgr.Load<Sprite>("FileBrowser_Folder");
                icon.gameObject.SetActive(true);
                // One assignment chain writes the name to the label, the rename field and the
                // local text; the local text then also becomes the GameObject's name.
                nameText.text = text = nameInputField.text = directoryInfo.Name;
                name = text;
            }
            else
            {
                fileInfo = new FileInfo(fileSystemInfo.FullName);
                //入口
                fullName = fileInfo.FullName;
                //置空
                directoryInfo = null;

                contentIcon.gameObject.SetActive(false);
                icon.sprite = ResMgr.Load<Sprite>("FileBrowser_Logo");
                icon.gameObject.SetActive(true);
                nameText.text = text = nameInputField.text = fileInfo.Name;
                name = text;
            }

        }
    }
}
