/*
 * One end block of a timeline clip: it holds a label, exposes its width as a length in pixels and
 * raises onClicked when clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasLayerAnimateInfoClipBlock : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    internal UnityEngine.Events.UnityEvent onClicked = new UnityEngine.Events.UnityEvent();
    [SerializeField]
    private UnityEngine.UI.Text text;

    public void SetText(string txt = "无")
    {
        // Falls back to the first child Text when none was assigned in the inspector.
        if (text == null)
        {
            text = GetComponentInChildren<UnityEngine.UI.Text>();
        }
        text.text = txt;
    }

    public float GetLength()
    {
        // Width in pixels; callers multiply it by Pixel2Time to get seconds.
        return Rect.sizeDelta.x;
    }

    public void SetLength(float width)
    {
        var size = Rect.sizeDelta;
        size.x = width;
        Rect.sizeDelta = size;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClicked?.Invoke();
    }
}
