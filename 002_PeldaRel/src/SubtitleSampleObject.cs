using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of a text object that shows the subtitle line at the playhead (SubtitleTMPro, SubtitleMDUGUI).
/// A click calls OnClick, a second click within 0.5 s calls OnDoubleClick. IsBlocked is set while
/// the text is being edited.
/// </summary>
public abstract class SubtitleSampleObject : RectMonoBehaviour, IPointerClickHandler
{
    const float DoubleClickTimeSpan = 0.5f;
    float lastClickTime = 0.0f;

    /// <summary> The line shown, null when no line is at the playhead </summary>
    public Subtitle ActiveSubtitle { get; private set; }

    public bool IsSelected { get; set; }

    public bool IsBlocked { get; set; }

    /// <summary> True while the text is being edited </summary>
    internal bool isFieldEditing => IsBlocked;

    /// <summary>
    /// Called once after the object and its text child are built.
    /// </summary>
    internal abstract void INIT();

    public virtual void SetParagraph(Subtitle lines)
    {
        ActiveSubtitle = lines;
    }

    internal abstract void EnableEdit();

    internal void Enable()
    {
        gameObject.SetActive(true);
    }

    internal void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A disabled component gets no pointer events.
    /// </summary>
    internal void SetInteractable(bool value)
    {
        enabled = value;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Time.time - lastClickTime < DoubleClickTimeSpan)
        {
            lastClickTime = 0;
            OnDoubleClick();
        }
        else
        {
            OnClick();
        }
        lastClickTime = Time.time;
    }

    protected virtual void OnClick()
    {
    }

    protected virtual void OnDoubleClick()
    {
    }
}
