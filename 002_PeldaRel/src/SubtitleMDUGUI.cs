/*
 * Shows the active subtitle line in a UGUI InputField that stays disabled until a double click or
 * EnableEdit turns it on. Ending the edit writes the text into the active line, or hands it to the
 * SubtitlePlayer when there is none, then notifies the player and leaves edit mode.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subtitle text shown with a UGUI InputField; a double click starts editing, the end of the edit
/// writes the text back like SubtitleTMPro does.
/// </summary>
public class SubtitleMDUGUI : SubtitleSampleObject
{
    [SerializeField]
    private InputField input;

    internal override void INIT()
    {
        input = GetComponentInChildren<InputField>();
        var txt = transform.GetComponentInChildren<Text>();
        txt.alignment = TextAnchor.LowerCenter;
        input.textComponent = txt;
        // The object is stretched over its parent, and its text child over the object, inset by 10
        // px left and right and 2 px top and bottom.
        Rect.anchorMax = Vector2.one;
        Rect.anchorMin = Vector2.zero;
        Rect.offsetMax = Rect.offsetMin = Vector2.zero;
        var rt = txt.transform as RectTransform;
        rt.anchorMax = Vector2.one;
        rt.anchorMin = Vector2.zero;
        rt.offsetMin = new Vector2(10, 2);
        rt.offsetMax = new Vector2(-10, -2);
        // The field stays off until editing starts, so a plain click cannot put the text into edit
        // mode.
        input.enabled = false;
        input.onEndEdit.AddListener(TrySubmitText);
    }

    public override void SetParagraph(Subtitle lines)
    {
        base.SetParagraph(lines);
        // With no line at the playhead the field is emptied.
        input.text = ActiveSubtitle == null ? string.Empty : ActiveSubtitle.content;
    }

    private void TrySubmitText(string text)
    {
        // Without an active line the edited text goes to the player's SetString instead of a
        // line's content.
        if (ActiveSubtitle == null)
        {
            SubtitlePlayer.GetInstance().SetString(text);
        }
        else
        {
            ActiveSubtitle.content = text;
        }
        SubtitlePlayer.singleton.OnSubtitleChange();
        // Clearing IsBlocked and disabling the field undoes the edit mode that OnDoubleClick
        // entered.
        IsBlocked = false;
        input.enabled = false;
    }

    protected override void OnDoubleClick()
    {
        // IsBlocked, read as isFieldEditing, is set before the field takes focus.
        IsBlocked = true;
        input.enabled = true;
        input.ActivateInputField();
    }

    internal override void EnableEdit()
    {
        OnDoubleClick();
    }
}
