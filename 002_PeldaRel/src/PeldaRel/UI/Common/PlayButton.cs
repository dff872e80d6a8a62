/*
 * A button that swaps between a play and a pause icon over a fixed frame sprite, sized to the
 * frame sprite's rect. After the base graphics are built it shows the stopped state, and callers
 * switch states through UpdateSpriteState.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Common
{
    public class PlayButton : Button
    {
        Sprite bgSprite;
        Sprite playIcon;
        Sprite pauseIcon;

        /// <summary>
        /// Setting this directly changes no sprite; only UpdateSpriteState redraws.
        /// </summary>
        public bool isPlaying { get; set; }

        public PlayButton(Sprite frame, Sprite playicon, Sprite pauseicon, Action btnClicked) : base("", playicon, btnClicked, frame.rect.size, true)
        {
            bgSprite = frame;
            playIcon = playicon;
            pauseIcon = pauseicon;

            Foreground = ButtonColorBlock.Light;
            Transition = ButtonColorBlock.foregroundColor;
        }

        public void UpdateSpriteState(bool isplaying)
        {
            isPlaying = isplaying;

            buttonComponent.MainGraphic.sprite = bgSprite;

            buttonComponent.IconGraphic.rectTransform.anchorMin = buttonComponent.IconGraphic.rectTransform.anchorMax = buttonComponent.IconGraphic.rectTransform.pivot = Vector2.one * 0.5f;
            buttonComponent.IconGraphic.rectTransform.anchoredPosition = Vector2.zero;

            // Playing shows the pause icon and stopped shows the play icon; the icon is re-centred
            // and reset to its native size on every call.
            buttonComponent.IconGraphic.sprite = isPlaying == true ? pauseIcon : playIcon;
            buttonComponent.IconGraphic.SetNativeSize();
        }

        protected override IEnumerator initialGraphics()
        {
            yield return base.initialGraphics();

            UpdateSpriteState(false);
        }
    }
}
