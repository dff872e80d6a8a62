using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out its registered children in one column, top to bottom in the order of their
/// visibleCtrl.SortIndex; children whose visibleCtrl is not Visible are hidden. The layout runs in
/// the LateUpdate after SetDirty, and the container's height follows its content.
/// </summary>
public class GridLayoutCustom : RectMonoBehaviour
{
    public float Spacing;

    private readonly List<GridLayoutChildCustom> children = new List<GridLayoutChildCustom>();

    private bool isDirty;

    public void SetDirty()
    {
        isDirty = true;
    }

    internal void Register(GridLayoutChildCustom child)
    {
        if (!children.Contains(child))
        {
            children.Add(child);
        }
        SetDirty();
    }

    private void LateUpdate()
    {
        if (isDirty)
        {
            isDirty = false;
            Layout();
        }
    }

    private void Layout()
    {
        children.RemoveAll(c => !c);
        var shown = new List<GridLayoutChildCustom>();
        foreach (var child in children)
        {
            bool visible = child.visibleCtrl == null || child.visibleCtrl.Visible;
            child.visibleCtrl?.SetVisible(visible);
            if (visible)
            {
                shown.Add(child);
            }
        }
        shown.Sort((a, b) => SortIndexOf(a).CompareTo(SortIndexOf(b)));

        float y = 0;
        for (int i = 0; i < shown.Count; i++)
        {
            var rt = shown[i].transform as RectTransform;
            rt.SetSiblingIndex(i);
            rt.anchorMin = new Vector2(0, 1);
            rt.anchorMax = new Vector2(1, 1);
            rt.pivot = new Vector2(0.5f, 1);
            rt.anchoredPosition = new Vector2(0, -y);
            y += rt.rect.height + Spacing;
        }
        if (shown.Count > 0)
        {
            y -= Spacing;
        }
        var size = Rect.sizeDelta;
        size.y = y;
        Rect.sizeDelta = size;
    }

    private static int SortIndexOf(GridLayoutChildCustom child)
    {
        return child.visibleCtrl != null ? child.visibleCtrl.SortIndex : child.transform.GetSiblingIndex();
    }
}
