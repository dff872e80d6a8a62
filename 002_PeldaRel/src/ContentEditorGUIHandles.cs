/*
 * Tracks which overlay handle (left edge, center or right edge) the pointer is over. Entering a
 * handle highlights it, stores it in the static Current and un-highlights the previous one. Exit
 * clears Current only if it is still this handle, so a late exit from an old handle does not wipe
 * a newer one. Flag reports None when nothing is hovered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ContentEditorGUIHandle = ContentEditorGUIHandles.ContentEditorGUIHandle;

public class ContentEditorGUIHandles : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public enum ContentEditorGUIHandle
    {
        Left,
        Center,
        Right,
        None,
    }

    private static ContentEditorGUIHandles Current;

    public static ContentEditorGUIHandles.ContentEditorGUIHandle Flag
    {
        get
        {
            if(Current)
            {
                return Current.flag;
            }
            return ContentEditorGUIHandle.None;
        }
    }

    public ContentEditorGUIHandle flag;
    public Color Normal;
    public Color Hightlight;

    private void Start()
    {
        DeActive();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Current?.DeActive();
        Current = this;
        Current.Active();
    }

    private void DeActive()
    {
        // A failure to set the colour, such as a missing Graphic, is swallowed here.
        try
        {
            GetComponent<Graphic>().color = Normal;
        }
        catch
        {

        }
    }

    private void Active()
    {
        GetComponent<Graphic>().color = Hightlight;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (Current == this)
        {
            Current?.DeActive();
            Current = null;
        }
    }
}
