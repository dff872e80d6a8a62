/*
 * Builds nested context menus from ActivedMenuData entries, each holding a name, icon, key and
 * click and hover callbacks. ActivedMenu points both callbacks at opening a submenu built from
 * childMenus, placed beside its on-screen item. ActivedMenuChildGUI is that item: it passes
 * pointer events and submenu registration on to its owning ActivedMenuGUI. SetGUI and SetParent
 * must run before any click or hover, because the handlers use guiItem and parent directly.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Windows.Forms;
using Object = UnityEngine.Object;
using RectTransform = UnityEngine.RectTransform;

public class ActivedMenu : ActivedMenuData
{
    /// <summary>
    /// A click builds a fresh submenu every time, while a hover builds one only when root is still
    /// unset.
    /// </summary>
    public ActivedMenu()
    {
        base.onClick = createChildMenu;
        base.onHover = onHoverStateChanged;

    }

    private void onHoverStateChanged(bool value)
    {
        //显示子菜单
        if (value)
        {
            // root also serves as the "submenu open" flag, and leaving the item (value false) does
            // nothing here.
            if (!root)
            {
                createChildMenu();
            }
        }
    }

    private void hideChildMenu()
    {
        root.Deactive();
        root = null;
    }

    private void createChildMenu()
    {
        root = ActivedMenuGUI.Create(childMenus);
        // Places the submenu to the right of the item: x moves right by the menu width less 3, and
        // y drops by half the menu height, then rises by 25. For a 200×300 menu and an item at
        // (100, 500), the result is (297, 375).
        var size = root.Rect.rect.size;
        var position = guiItem.transform.position;
        var size2 = size;
        position.x += size2.x;
        position.x -= 3;
        position.y -= size2.y / 2;
        position.y += 25;
        root.transform.position = position;
        root.setParent(guiItem);
        guiItem.ActiveChild(root);

    }

    public ActivedMenuChildGUI guiItem;
    ActivedMenuGUI root;
    public ActivedMenuData[][] childMenus;

    /// <summary>
    /// Takes an ActivedMenuItemGUI and stores it as the item that createChildMenu positions against
    /// and registers through.
    /// </summary>
    internal void SetGUI(ActivedMenuItemGUI activedMenuItemGUI)
    {
        this.guiItem = activedMenuItemGUI;
    }
}

public class ActivedMenuData
{
    public string Name;

    /// <summary>
    /// 菜单图标
    /// </summary>
    public Sprite icon;
    /// <summary>
    /// 菜单的图标说明
    /// </summary>
    public CMDKey key;
    public System.Action onClick { get; set; }
    public Action<bool> onHover { get; set; }
}
/// <summary>
/// 激活菜单UI
/// </summary>
public class ActivedMenuChildGUI : RectMonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
, IPointerClickHandler
{
    ActivedMenuGUI parent;
    /// <summary>
    /// When true, a left click closes the owning menu after OnPointerClickLeft runs. A right click
    /// never closes it.
    /// </summary>
    protected bool CloseOnClick = true;
    public float Height => Rect.rect.size.y;
    public float Position { get => Rect.anchoredPosition.y; set { var pos = Rect.anchoredPosition; pos.y = value; Rect.anchoredPosition = pos; } }
    internal void ChildMenuDeactive()
    {
        parent.Deactive();
    }

    protected virtual void OnPointerStayChange(bool isStay) { }
    protected virtual void OnPointerClickRight() { }
    protected virtual void OnPointerClickLeft() { }

    public void SetParent(ActivedMenuGUI parent)
    {
        this.parent = parent;
    }

    float pointerClickUpTimer = 0;

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click that ends a drag is ignored.
        if (eventData.dragging)
            return;
        if (Time.time >= pointerClickUpTimer)
        {
            switch (eventData.button)
            {
                case PointerEventData.InputButton.Middle:
                    break;
                case PointerEventData.InputButton.Right:
                    OnPointerClickRight();
                    break;
                case PointerEventData.InputButton.Left:
                    OnPointerClickLeft();
                    if (CloseOnClick)
                        parent.Deactive();
                    break;
                default:
                    break;
            }
        }
    }

    internal void ActiveChild(ActivedMenuGUI root)
    {
        parent.ActiveChild(root);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        parent.ChildHoveredChanged(this, true);
        OnPointerStayChange(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        parent.ChildHoveredChanged(this, false);
        OnPointerStayChange(false);
    }
}
