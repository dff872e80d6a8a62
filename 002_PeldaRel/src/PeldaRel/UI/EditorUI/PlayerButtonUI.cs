using System;
using UnityEngine;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// An icon button of the player bar; pressing it runs its callback.
    /// </summary>
    internal class PlayerButtonUI : Interactable
    {
        [SerializeField]
        private Image icon;

        private Action callback;

        internal void Initialize(string iconName, Action callback)
        {
            this.callback = callback;
            icon.sprite = ResMgr.Load<Sprite>(iconName);
        }

        protected override void onPointerDown()
        {
            base.onPointerDown();
            callback?.Invoke();
        }
    }
}
