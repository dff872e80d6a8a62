/*
 * Row view for a history list: a label shows the role name, an image shows the role icon, and a
 * scroll text block shows the content. Icon and text button blocks are exposed as serialized
 * fields. The icon can come from a resource name, from a ready sprite, or from a thumbnail
 * downloaded by url and applied later in a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// 历史列表item
    /// </summary>
    [Alias(prefabName = "EditorUI/TTSUI/HistoryListItem")]
    public class HistoryListItemBlock : Interactable
    {
        [SerializeField] public IconButtonBlock iconBtn;

        [SerializeField] public TextButtonBlock textBtn;

        [SerializeField] public ScrollTextBlock text;

        [SerializeField] protected Image icon;
        [SerializeField] protected Text label;

        [SerializeField] protected RectTransform contentRect;
                      


        public void SetRoleName(string name)
        {
            label.text = name;
        }

        public void SetRoleIcon(string sprite)
        {
            icon.sprite = ResMgr.Load<Sprite>(sprite);
        }

        public void SetRoleIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        string roleUrl;

        /// <summary>
        /// The icon stays unchanged until the thumbnail download calls back; a late answer for an
        /// earlier url of a re-bound row is ignored.
        /// </summary>
        public void SetRoleUrl(string path)
        {
            roleUrl = path;
            DownloadMgr.DownloadThumbnailAsync(path, (t) =>
            {
                if (roleUrl != path) return;
                // Builds a sprite over the whole downloaded texture with its pivot at the centre
                // (0.5, 0.5).
                Sprite sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.one * 0.5f);             
                SetRoleIcon(sprite);
            });

        }

        public void SetContent(string str)
        {
            // The text is shown as wrapped multi-line content that does not scroll by itself.
            text.Text = str;
            text.IsAutoScroll = false;
            text.Multiline = true;
        }


    }
}
