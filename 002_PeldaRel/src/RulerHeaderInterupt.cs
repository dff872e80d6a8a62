/*
 * Turns clicks and drags on a ruler header into a horizontal position, reported through
 * hitTimePositionChanged. Both pointer handlers call SYNCGraphic. It converts the screen position
 * through VisionHelper against the enclosing Canvas, subtracts the zero left offset and invokes
 * the event with the resulting x.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RulerHeaderInterupt : MonoBehaviour, IPointerClickHandler, IDragHandler
{
    public UnityFloatEvent hitTimePositionChanged = new UnityFloatEvent();

    private Canvas m_Canvas;
    public Canvas Canvas
    {
        get
        {
            // The Canvas is looked up from the parents on first access and cached after that.
            if (!m_Canvas) m_Canvas = GetComponentInParent<Canvas>();
            return m_Canvas;
        }
    }

    [SerializeField]
    private Graphic handleGraphic;

    private const int leftSpace = 0;

    public void OnDrag(PointerEventData eventData)
    {
        SYNCGraphic(eventData.position);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // 拖动的时候不会触发，加判断可以有更好的体验
        if (eventData.dragging)
            return;
        // Uses the press position, so the reported x is where the click began.
        SYNCGraphic(eventData.pressPosition);
    }

    private void SYNCGraphic(Vector2 position)
    {
        position = VisionHelper.ZoomFromScreenResolution(Canvas, position);

        var handlePosition = handleGraphic.rectTransform.anchoredPosition;

        handlePosition.x = position.x - leftSpace;

        hitTimePositionChanged?.Invoke(handlePosition.x);
    }

}
