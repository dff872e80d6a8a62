/*
 * Fills the text fields of the cover suggestion panel; each setter writes one field with a fixed
 * prefix.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/ExportCoverSuggestionBlock")]
    public class ExportCoverSuggestionBlock : UIElement
    {
        [SerializeField] Text title;
        [SerializeField] Text size;
        [SerializeField] Text type;
        [SerializeField] Text bits;
        [SerializeField] Text coverInfo;
        internal void SetTitle(string title) {
            this.title.text = title;
        }
        internal void SetSize(int width, int height) {
            size.text = "尺寸: " + width + "*" + height + "(px)";
        }
        /// <summary>
        /// x and y are floats and print as they are, e.g. (1280, 720) gives 1280*720.
        /// </summary>
        internal void SetSize(Vector2 size) {
            this.size.text = "尺寸: " + size.x + "*" + size.y + "(px)";
        }
        internal void SetType(string[] types) {
            // Entries are joined with "/", e.g. {"jpg","png"} gives "jpg/png" after the prefix. An
            // empty array leaves only the prefix.
            string str = "格式: ";
            for(int i=0;i<types.Length;i++)
            {
                str += types[i];
                if(i + 1 < types.Length)
                {
                    str += "/";
                }
            }
            this.type.text = str;
        }
        internal void SetBits(int number,string symbol)
        {
            this.bits.text = "大小: " + number + symbol + "以内";
        }

        internal void SetBits(int number) {
            this.bits.text = "大小: " + number + "KB以内";
        }

        internal void SetCoverInfo(string path,Texture2D cover) {
            FileInfo fileInfo = new FileInfo(path);
            // Integer division drops the remainder, e.g. 150000 bytes shows as 146 KB.
            int size = ((int)fileInfo.Length) / 1024;
            this.coverInfo.text = string.Format("已选封面尺寸:{0}*{1}(px); ", cover.width, cover.height) +
                                  string.Format("大小:{0}KB", size);
        }

        /// <summary>
        /// Called after a cover is deleted, so the info line goes blank.
        /// </summary>
        internal void SetCoverInfo() {
            this.coverInfo.text = "";
        }

    }
}
