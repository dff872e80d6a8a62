/*
 * Wraps a Scrollbar so list code can set its position and handle size and hear value changes
 * through onRefresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// 自制列表滚动组件
    /// </summary>
    [Alias(prefabName = "EditorUI/TTSUI/ListViewBar")]
    public class ListViewBarBlock : Interactable
    {

        [SerializeField] RectTransform rect;

        [SerializeField] Scrollbar bar;

        public Action<float> onRefresh;

        /// <summary>
        /// Must run once to forward changes; every further call adds another listener, and
        /// SetBarNumber also triggers onRefresh when it changes the value.
        /// </summary>
        public void init()
        {
            bar.onValueChanged.AddListener(ReFershValue);
        }
        
        public void SetBarNumber(float value)
        {
            bar.value = value;
        }
        public void SetBarSize(float size)
        {
           bar.size = size;
        }

        public void ReFershValue(float value)
        {
            onRefresh?.Invoke(value);
        }
        
    }
}
