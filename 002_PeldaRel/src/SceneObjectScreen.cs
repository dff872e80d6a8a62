/*
 * Base class for 2D screen objects that are moved by dragging their anchor position. Clicks are
 * sorted into single and double clicks for subclasses to handle. GetGroup keeps one shared virtual
 * group: a request for the same set of objects reuses it. Any other request returns the old
 * group's children to their parent, destroys the old group and builds a new one sized around the
 * new set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class SceneObjectScreen : DragMoveGraphicAnchorPosition, IPointerClickHandler
{
    const float DoubleClickTimeSpan = 0.5f;
    float lastClickTime = 0.0f;
    public bool IsSelected { get; set; }
    public virtual string PannelIdentity
    {
        get
        {
            return "(" + this.name + ")" + this.ToString();
        }
    }
    public bool IsBlocked { get; set; }
    public SceneObject2D sceneObject { get; set; }


    internal void SetRotation(float angle)
    {
        // Only Z is changed; the X and Y of the local rotation are kept. GetRotation reads the
        // value back in Unity's 0..360 range, so -30 reads as 330.
        var map = transform.localEulerAngles;
        map.z = angle;
        transform.localEulerAngles = map;
    }

    internal float GetRotation()
    {
        return transform.localEulerAngles.z;
    }


    internal void SetVerticalFlip()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click within 0.5 seconds of the previous one counts as a double click. For example,
        // clicks at 1.0 s and 1.3 s call OnClick and then OnDoubleClick.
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

    internal void SetHorizonFlip()
    {
    }


    public static SceneObjectScreen GetGroup(SceneObjectScreen[] childre)
    {
        // isMatch checks the count and membership, so the order of the objects does not matter.
        if (currentGen && currentGen.isMatch(childre))
        {
            return currentGen;
        }
        // Unity's bool check treats a group that has already been destroyed as absent.
        if (currentGen)
        {
            // Release reparents the children first, so they are not destroyed along with the group
            // object.
            currentGen.Release();
            Object.Destroy(currentGen.gameObject);
        }

        var inst = new GameObject("[2d-objects-group]");
        var sod = inst.AddComponent<SceneObjectScreenVirtualGroup>();
        sod.UpdateReference(childre);
        currentGen = sod;
        return sod;
    }
    static SceneObjectScreenVirtualGroup currentGen;
    class SceneObjectScreenVirtualGroup : SceneObjectScreen
    {
        List<SceneObjectScreen> children;
        internal void UpdateReference(SceneObjectScreen[] childre)
        {
            children = new List<SceneObjectScreen>();
            children.AddRange(childre);
            // Anchors at the parent's bottom-left corner with a centred pivot, so anchoredPosition
            // is the group's centre measured from that corner.
            Rect.anchorMax = Rect.anchorMin = Vector2.zero;
            Rect.pivot = Vector2.one * .5f;
            // With no children the group is left unparented and its size is not set.
            if (children.Count > 0)
            {
                // The group is placed under the first child's parent.
                this.transform.SetParent(children[0].transform.parent);
                Vector2 center = Vector2.zero;
                foreach (var item in children)
                {
                    center += item.Rect.anchoredPosition;
                }
                // The mean of the child positions only seeds the extents; the final centre comes
                // from the extents themselves.
                center /= children.Count;

                var max_x = center.x;
                var min_x = center.x;
                var max_y = center.y;
                var min_y = center.y;
                foreach (var item in children)
                {
                    var rt = item.Rect;
                    var my_pos = rt.anchoredPosition;
                    // Each child's corners are its position plus or minus half its sizeDelta. For
                    // example, a child at (100, 50) sized (40, 20) spans x 80..120 and y 40..60.
                    var delta = rt.sizeDelta / 2;
                    Vector2 myP1 = my_pos - delta;
                    Vector2 myP2 = my_pos + delta;
                    max_x = Mathf.Max(max_x, myP1.x, myP2.x);
                    min_x = Mathf.Min(min_x, myP1.x, myP2.x);
                    max_y = Mathf.Max(max_y, myP1.y, myP2.y);
                    min_y = Mathf.Min(min_y, myP1.y, myP2.y);
                }
                // The centre is the midpoint of the extents and the size is their span. With the
                // single child above, the group sits at (100, 50) with size (40, 20).
                Rect.anchoredPosition = new Vector2(max_x + min_x, max_y + min_y) / 2;
                Rect.sizeDelta = new Vector2(max_x - min_x, max_y - min_y);

                foreach (var item in children)
                {
                    // The children are reparented after the group's rect is set. SetParent keeps
                    // world position by default, so the children stay where they are on screen.
                    item.transform.SetParent(this.transform);
                }
            }
        }

        public bool isMatch(SceneObjectScreen[] objs)
        {
            if (children.Count != objs.Length)
            {
                return false;
            }
            for (int i = 0; i < objs.Length; i++)
            {
                if (!children.Contains(objs[i]))
                {
                    return false;
                }
            }
            return true;
        }

        internal void Release()
        {
            foreach (var item in children)
            {
                // Children go back to the group's parent, which is where UpdateReference found the
                // first child.
                item.transform.SetParent(this.transform.parent);
            }
            children.Clear();
            children = null;
        }

    }

    public void OnPropertiesPanelActive()
    {
    }

    public void OnPropertiesPanelDeactive()
    {
    }
}
