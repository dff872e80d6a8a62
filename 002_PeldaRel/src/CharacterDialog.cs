/*
 * Base dialog bubble holding its DialogStyle and source content. Its ID is the object's name, and
 * SetSprite and SetText do nothing until overridden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterDialog : RectMonoBehaviour
{
    public DialogStyle Style;
    public CharacterDialogContent sourceContent;

    public string dialogID => base.name;

    public virtual void SetSprite(Sprite sprite)
    {
    }

    public virtual void SetText(string val)
    {
    }
}
