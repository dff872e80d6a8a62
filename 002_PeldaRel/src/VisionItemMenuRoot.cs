/*
 * Keeps one static record of the menu item under the pointer and relays pointer events to
 * UnityEvents; entering an item fires the previous item's OnExit first.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class VisionItemMenuRoot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    static VisionItemMenuRoot single;

    public UnityEvent OnEnter = new UnityEvent();
    public UnityEvent OnExit = new UnityEvent();
    public UnityEvent OnClick = new UnityEvent();

    [SerializeField] Text txt;

    public bool PointerOn => single && single == this;

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (single)
            single.OnExit?.Invoke();

        single = this;
        OnEnter?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Skipped when another item already took hover, since that item's OnPointerEnter has
        // already fired this item's OnExit.
        if (single == this)
        {
            single = null;
            OnExit?.Invoke();
        }
    }

    internal void SetText(string key)
    {
        txt.text = key;
    }
}
