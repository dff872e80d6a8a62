/*
 * Dialog-style popups that wait for a single user choice. PopupPanel<T> creates one T instance,
 * applies its layout options, then calls OnInstantiate before yielding. A click outside the panel
 * does not close it; instead it calls WarmingShake, which subclasses may override. Enabling a
 * panel switches on the global grey background.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Common
{
    public class PopupPanelUI : Interactable
    {
        protected virtual void Update()
        {
            if(UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
            {
                if (!GraphicState.HasFlag(UnityGUIFramework.Essential.GraphicState.Pressed))
                {
                    WarmingShake();
                }
            }
        }
        public virtual void WarmingShake()
        {
        }
        public virtual void OnInstantiate()
        {
        }
        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            GlobalCanvas.SetGreyBackgroundActive(true);
        }
        protected override void OnDisable()
        {
            base.OnDisable();
        }
    }
    /// <summary>
    /// 类似于弹出对话框，需要用户做出一个单独的选择
    /// </summary>
    public class PopupPanel<T> : UGUILayout where T : PopupPanelUI
    {
        public T Item;
        protected override IEnumerator CreateElements()
        {
            // Element and Item refer to the same instance, so layout code and typed callers share
            // one object.
            Element = Item = CreateBlankInstance<T>();
            UpdateGUIOptions();
            Item.OnInstantiate();
            yield return NOD();
        }
        public void Show()
        {
            Item.SetVisible(true);
        }
        public void Hide()
        {
            // Hide tolerates a panel that has not been created yet; Show expects Item to exist.
            Item?.SetVisible(false);
        }
    }
}
