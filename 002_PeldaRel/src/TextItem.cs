/*
 * A screen scene object that shows a Unity UI Text, flips its selected state on each click and
 * ignores drags. The Text component is looked up on first use and turned white at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextItem : SceneObjectScreen
{
    SceneObjectScreenNode node;
    Text __txtComponent = null;
    Text txtComponent
    {
        get
        {
            if (__txtComponent == null)
            {
                __txtComponent = GetComponent<Text>();
                __txtComponent.color = Color.white;
            }
            return __txtComponent;
        }
    }
    protected override void Start()
    {
        base.Start();
        print(txtComponent.name);
    }
    protected override void OnClick()
    {
        IsSelected = !IsSelected;
    }
    public override void OnDrag(PointerEventData eventData)
    {
    }

    public void SetText(string txt)
    { 
        txtComponent.text = txt;
    }

    public void EnableEdit(bool selectalltext = true)
    {
    }
}
