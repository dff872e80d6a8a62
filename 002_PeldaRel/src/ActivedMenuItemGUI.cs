using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of an ActivedMenuGUI: shows the entry's name, icon and key, runs its onClick on a
/// left click and its onHover when the pointer enters or leaves.
/// </summary>
public class ActivedMenuItemGUI : ActivedMenuChildGUI
{
    const float width = 200;
    const float height = 25;

    ActivedMenuData data;

    internal static ActivedMenuItemGUI Create(ActivedMenuData data, Transform parent)
    {
        var go = new GameObject(data.Name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var item = go.AddComponent<ActivedMenuItemGUI>();
        item.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        item.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        item.SetData(data);
        return item;
    }

    internal void SetData(ActivedMenuData data)
    {
        this.data = data;
        var text = new GameObject("Name", typeof(RectTransform)).AddComponent<Text>();
        text.transform.SetParent(transform, false);
        text.text = $"{data.Name}    {data.key}".TrimEnd();
        if (data.icon)
        {
            var icon = new GameObject("Icon", typeof(RectTransform)).AddComponent<Image>();
            icon.transform.SetParent(transform, false);
            icon.sprite = data.icon;
        }
        // An entry with a submenu opens it on click instead of closing the menu.
        var menu = data as ActivedMenu;
        if (menu != null)
        {
            menu.SetGUI(this);
            CloseOnClick = false;
        }
    }

    protected override void OnPointerClickLeft()
    {
        data.onClick?.Invoke();
    }

    protected override void OnPointerStayChange(bool isStay)
    {
        data.onHover?.Invoke(isStay);
    }
}
