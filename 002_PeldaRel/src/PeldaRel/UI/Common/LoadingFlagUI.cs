/*
 * Prefab-backed loading indicator whose one behaviour is replacing the content of its serialized
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
namespace PeldaRel.UI.Common
{
    [Alias(prefabName = "GlobalUI/LoadingFlag")]
    class LoadingFlagUI : UIElement
    {
        [SerializeField] Text text;

        internal void SetLoadingText(string text)
        {
            this.text.text = text;
        }
    }
}
