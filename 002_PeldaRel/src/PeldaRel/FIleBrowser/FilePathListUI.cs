/*
 * Draws a breadcrumb bar for a folder path. The path is split on both slash kinds, and the
 * trailing segments that fit in the available width are shown as pooled FilePathUI buttons. The
 * bar is then resized to their total width. DrawList is the entry point and runs pool setup,
 * clearing and rebuilding in that order. ClearList returns every shown button to the pool before
 * UpdateList pops new ones, so buttons are reused across calls, and each button gets the folder
 * path up to its own segment from GetFullName.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityGUIFramework.Core;

namespace PeldaRel.FIleBrowser
{
	[Alias(prefabName = "FileBrowser/FilePathList")]
	internal class FilePathListUI : UIElement
	{
		/// <summary>
		/// Set to the last path passed to DrawList.
		/// </summary>
		internal string curPath;
		
		[SerializeField] private Text widthTest;
		private ObjectPool<FilePathUI> pool;
		private List<FilePathUI> alreadyDisplayed = new List<FilePathUI>();
		private int spacing = 10;//spacing代表存在文件路径条UI预制件设置中每一个文件路径条与文件路径条之间的间距
		private int borderSpacing = 5;//borderSpacing代表文件路径条距离左右边框的距离
		private int iconWidth = 7;//文件路径条文字中间连接符“→”宽度
		private float maxWidth;//可用区域宽度
		
		protected override void OnEnable()
		{
			// maxWidth is read from the rect only on the first enable. UpdateList later resizes
			// this same rect to fit its buttons, so reading it again would shrink the limit to the
			// previous path's width.
			if (maxWidth == 0)
			{
				maxWidth = Rect.rect.width;
			}
		}
		
		// ------------------------------------------------------------------------------
		internal void DrawList(string path)
		{
			InitializePool();
			ClearList();
			UpdateList(path);
		}

		private void InitializePool()
		{
			if (pool == null)
			{
				// The template is loaded under this bar's rect and hidden, so the pool clones an
				// inactive copy and the template itself is never shown as a segment.
				var template = UIMgr.Load<FilePathUI>(Rect);
				template.MarkAsAutoLayoutElement();
				template.name = "Template";
				template.gameObject.SetActive(false);
				pool = ObjectPool<FilePathUI>.Create(template);
			}
		}

		private void ClearList()
		{
			foreach (var item in alreadyDisplayed)
            {
                pool.Push(item);
            }
            alreadyDisplayed.Clear();
		}

		private void UpdateList(string path)
		{
			curPath = path;
			// Splitting on both separators handles mixed paths; e.g. "C:/Users/a" gives ["C:",
			// "Users", "a"], and a trailing separator yields an empty last node.
			string[] pathNodes = path.Split('\\', '/');
			List<string> showPath = new List<string>();
			float width = 0f;
			int length = pathNodes.Length;
			// Walks from the deepest node back toward the root, adding each node's button width
			// (text + 10 + 7 + 2*5, so a 40-unit name costs 67). The first node that would exceed
			// maxWidth is subtracted again and stops the walk, so only a trailing run of nodes is
			// kept.
			for (int i = (length - 1); i >= 0 ; i--)
			{
				VisionHelper.MesureString(widthTest, pathNodes[i], out float textlength, out float height);
				width += textlength + spacing + iconWidth + 2 * borderSpacing;
				if (width <= maxWidth)
				{
					showPath.Add(pathNodes[i]);
				}
				else
				{
					width -=  textlength + spacing + iconWidth + 2 * borderSpacing;
					break;
				}
			}
			
			// Restores root-to-leaf order. nodeIndex then becomes the index in pathNodes of the
			// first kept node, so each button's full path takes the nodes up to and including its
			// own.
			showPath.Reverse();
			int nodeIndex = length - showPath.Count;
			foreach (var pathNode in showPath)
			{
				// Empty nodes from a leading or trailing separator get no button, but they still
				// advance nodeIndex and still count toward width.
				if (!string.IsNullOrWhiteSpace(pathNode))
				{
					var fullName = GetFullName(pathNode, pathNodes.Take(nodeIndex + 1).ToArray());
					var pathItem = pool.Pop();
					pathItem.Initialize(fullName, pathNode);
					alreadyDisplayed.Add(pathItem);
				}
				nodeIndex++;
			}
            // The bar's width becomes the summed width of the kept nodes, including any skipped
            // empty ones.
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		}
		
        /// <summary>
        /// Joins the given nodes into a path; e.g. ["C:", "Users"] gives "C:/" and then
        /// Path.Combine yields "C:/Users". A path starting with a separator has an empty first
        /// node, so the result begins with "/".
        /// </summary>
        private string GetFullName(string name, string[] pathNodes)
        {
            string fullName = "";
            for (int i = 0, length = pathNodes.Length; i < length; i++)
            {
				if (string.IsNullOrWhiteSpace(fullName))
                {
					// The first node gets a trailing separator so a drive like "C:" becomes "C:/"
					// and Path.Combine roots against it.
					fullName = pathNodes[i] + "/";
				}
				else
                {
                	fullName = Path.Combine(fullName, pathNodes[i]);
				}
                // Stops at the last given node when it equals name, so a folder name that repeats
                // earlier in the path still resolves to this node.
                if (i == length - 1 && pathNodes[i] == name)
                {
                    break;
                }
            }
            return fullName;
        }
	}
}
