/*
 * Fills one detail-view row for a file system entry. It positions the row, then branches on the
 * Directory attribute to show either a folder icon with an empty size column or a file icon with a
 * size in kilobytes. Both branches show the name and last write time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace PeldaRel.FIleBrowser
{
    [Alias(prefabName = "FileBrowser/FileProfile")]
    internal class FileProfileUI : FileItemUI
    {
        [SerializeField] private Text updateTimeText;
        [SerializeField] private Text sizeText;

        /// <summary>
        /// Normal is fully transparent. Highlight uses the same RGB at full opacity, and press and
        /// select share a lighter shade.
        /// </summary>
        private Color normalColor = new Color(40 / 255f, 40 / 255f, 44 / 255f, 0);
        private Color highlightColor = new Color(40 / 255f, 40 / 255f, 44 / 255f, 1);
        private Color pressColor = new Color(57 / 255f, 57 / 255f, 63 / 255f, 1);
        private Color selectColor = new Color(57 / 255f, 57 / 255f, 63 / 255f, 1);

        internal override void Initialize(Vector2 position, FileSystemInfo fileSystemInfo)
        {
            Rect.anchoredPosition = position;
            this.fileSystemInfo = fileSystemInfo;
            // 文件夹
            if (fileSystemInfo.Attributes.HasFlag(FileAttributes.Directory))
            {
                // Only one of directoryInfo and fileInfo is set and the other is nulled, so a
                // reused row keeps nothing from its previous entry.
                directoryInfo = new DirectoryInfo(fileSystemInfo.FullName);
                fullName = directoryInfo.FullName;
                fileInfo = null;
                icon.sprite = ResMgr.Load<Sprite>("FileBrowser_Folder");
                icon.gameObject.SetActive(true);
                // Name
                var name = nameText.text = nameInputField.text = directoryInfo.Name;
                gameObject.name = name;
                // Last update date and time
                updateTimeText.text = directoryInfo.LastWriteTime.ToString();
                // Size
                sizeText.text = "";
            }
            // 文件
            else
            {
                fileInfo = new FileInfo(fileSystemInfo.FullName);
                fullName = fileInfo.FullName;
                directoryInfo = null;
                icon.sprite = ResMgr.Load<Sprite>("FileBrowser_Logo");
                icon.gameObject.SetActive(true);
                // Name
                var name = nameText.text = nameInputField.text = fileInfo.Name;
                gameObject.name = name;
                // Last update date and time
                updateTimeText.text = fileInfo.LastWriteTime.ToString();
                // Size
                var size = fileInfo.Length / 1024;
                sizeText.text = size.ToString() + "KB";
            }
        }
	}
}
