/*
 * Shows one TTS speaker: Initialize sets the name at once and the portrait when its download
 * completes, and the press fires on pointer down.
 */
using Evravel.TTS.Data.Role;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// A voice of the voice list: portrait and name; pressing it raises OnClick, IsSelected shows
    /// the selection frame.
    /// </summary>
    public class RoleListItemBlock : Interactable
    {
        [SerializeField] protected Image icon;
        [SerializeField] protected Text label;
        [SerializeField] protected GameObject selectedFrame;

        public UnityEvent OnClick = new UnityEvent();

        private bool isSelected;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The setter always updates the frame, even when the value has not changed.
                isSelected = value;
                selectedFrame.SetActive(value);
            }
        }

        public void Initialize(RoleListItem item, TTSSpecker data)
        {
            label.text = data.name;
            // The sprite arrives in a callback, so until then the icon keeps whatever sprite it
            // had before.
            DownloadMgr.DownloadThumbnailAsync(data.portrait, (t) =>
            {
                // The rect spans the whole texture, from 0,0 to width,height, with the pivot at
                // its centre.
                icon.sprite = Sprite.Create(t, new Rect(0.0f, 0.0f, t.width, t.height), Vector2.one * 0.5f);
            });
        }

        protected override void onPointerDown()
        {
            base.onPointerDown();
            OnClick.Invoke();
        }
    }
}
