using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One open menu of ActivedMenu entries, stacked top to bottom group by group. A submenu opened
/// from one of its items is its active child; only one is open at a time.
/// </summary>
public class ActivedMenuGUI : RectMonoBehaviour
{
    const float width = 200;

    ActivedMenuChildGUI parentItem;
    ActivedMenuGUI activeChild;
    bool closed;

    public static ActivedMenuGUI Create(ActivedMenuData[][] menus)
    {
        var go = new GameObject("ActivedMenu", typeof(RectTransform));
        var menu = go.AddComponent<ActivedMenuGUI>();
        float y = 0;
        foreach (var group in menus)
        {
            foreach (var data in group)
            {
                var item = ActivedMenuItemGUI.Create(data, menu.transform);
                item.SetParent(menu);
                item.Position = y;
                y -= item.Height;
            }
        }
        menu.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        menu.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, -y);
        return menu;
    }

    /// <summary>
    /// Hangs this menu under the item that opened it, keeping its world position.
    /// </summary>
    internal void setParent(ActivedMenuChildGUI item)
    {
        parentItem = item;
        transform.SetParent(item.transform, true);
    }

    /// <summary>
    /// Closes this menu, its open submenu and the menus it was opened from.
    /// </summary>
    public void Deactive()
    {
        close();
        if (parentItem)
        {
            parentItem.ChildMenuDeactive();
        }
    }

    private void close()
    {
        if (closed) return;
        closed = true;
        if (activeChild)
        {
            activeChild.close();
        }
        activeChild = null;
        Destroy(gameObject);
    }

    internal void ActiveChild(ActivedMenuGUI child)
    {
        if (activeChild && activeChild != child)
        {
            activeChild.close();
        }
        activeChild = child;
    }

    /// <summary>
    /// Hovering another item closes the submenu opened from a different one.
    /// </summary>
    internal void ChildHoveredChanged(ActivedMenuChildGUI child, bool hovered)
    {
        if (hovered && activeChild && activeChild.parentItem != child)
        {
            activeChild.close();
            activeChild = null;
        }
    }
}
