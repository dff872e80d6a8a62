using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ExAsset
{
    /// <summary>
    /// Colour swatch of an inspector row. A click raises OnStartPickColorColor; then, while
    /// UpdatePickingState answers true, OnPickingColor is raised every frame. SetColor shows the
    /// colour and raises OnValueChanged.
    /// </summary>
    public class HiePropertyDrawer_ColorProvider : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private Graphic targetGraphic;

        public UnityEvent<Color> OnValueChanged = new UnityEvent<Color>();
        public UnityEvent OnStartPickColorColor = new UnityEvent();
        public UnityEvent OnPickingColor = new UnityEvent();
        public Func<bool> UpdatePickingState;

        private bool picking;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnStartPickColorColor.Invoke();
            picking = true;
        }

        void Update()
        {
            if (!picking) return;
            OnPickingColor.Invoke();
            picking = UpdatePickingState != null && UpdatePickingState();
        }

        public void SetColor(Color color)
        {
            targetGraphic.color = color;
            OnValueChanged.Invoke(color);
        }
    }
}
