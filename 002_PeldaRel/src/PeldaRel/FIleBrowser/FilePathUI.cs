/*
 * One clickable breadcrumb segment that shows a single path node and asks the global file browser
 * to open its stored folder path when its button is clicked. It is pooled: Prepare moves it to the
 * end of its parent and shows it, Recycle hides it, and Initialize refills text, full path and
 * width after each reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI;

namespace PeldaRel.FIleBrowser
{
    [Alias(prefabName = "FileBrowser/FilePath")]
    internal class FilePathUI : UIElement, IObjectPoolObject
    {
        [SerializeField] private RectTransform filePathRect;
        [SerializeField] private RectTransform filePathTextRect;
        [SerializeField] private Button filePathBtn;
        [SerializeField] private Text filePath;

        internal string fullName;
        private int spacing = 10;//spacing代表存在文件路径条UI预制件设置中每一个文件路径条与文件路径条之间的间距
        private int borderSpacing = 5;//borderSpacing代表文件路径条距离左右边框的距离
        private int iconWidth = 7;//文件路径条文字中间连接符“→”宽度

        protected override void Start()
        {
            filePathBtn.onClick.AddListener(OpenFolder);
        }

        public void OnInstantiate()
        {

        }
        
        public void Prepare()
        {
            // Moving to the last sibling makes popped items lay out in the order they are popped.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
        }
        
        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        public void Initialize(string fullName, string pathNode)
        {
            this.fullName = fullName;
            name = pathNode;
            filePath.text = pathNode;
            
            VisionHelper.MesureString(filePath, pathNode, out var textlength, out _);
            // Uses the same width formula as FilePathListUI uses when fitting nodes, so each
            // button's width matches the space the list reserved for it.
            var width = textlength + spacing + iconWidth + 2 * borderSpacing;
            
            filePathRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        private void OpenFolder()
        {
            GlobalCanvas.Singleton.fileBrowser.OpenFolder(this.fullName);
        }
    }
}
