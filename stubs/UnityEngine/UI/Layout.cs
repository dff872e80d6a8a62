// Stand-in for uGUI's layout groups (com.unity.ugui, UnityEngine.UI): horizontal, vertical and grid
// groups place their active children from the upper-left corner (children keep their sizes in a
// line group; a grid gives each its cell), computed for real when asked to lay out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
        public RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren =>
            transform.Cast<Transform>().OfType<RectTransform>().Where(t => t.gameObject.activeInHierarchy).ToList();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        /// <summary>Lays the children out one after another along the axis (0 horizontal, 1 vertical).</summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            var children = rectChildren;
            if (axis == (isVertical ? 1 : 0))
            {
                float pos = isVertical ? padding.top : padding.left;
                foreach (var c in children)
                {
                    var size = c.sizeDelta[axis];
                    c.SetInsetAndSizeFromParentEdge(isVertical ? RectTransform.Edge.Top : RectTransform.Edge.Left, pos, size);
                    pos += size + spacing;
                }
            }
            else
            {
                foreach (var c in children)
                    c.SetInsetAndSizeFromParentEdge(isVertical ? RectTransform.Edge.Left : RectTransform.Edge.Top, isVertical ? padding.left : padding.top, c.sizeDelta[axis]);
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, false);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, false);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() => SetChildrenAlongAxis(0, true);
        public override void SetLayoutVertical() => SetChildrenAlongAxis(1, true);
    }

    /// <summary>Fills rows from the upper left, as many cells to a row as the width holds (or the fixed column count).</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        int Columns(int count)
        {
            if (constraint == Constraint.FixedColumnCount) return Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(count / (float)Mathf.Max(1, constraintCount)));
            var width = rectTransform.rect.width - padding.horizontal;
            return Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }
        public override void SetLayoutHorizontal()
        {
            var children = rectChildren; var cols = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
                children[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, padding.left + (i % cols) * (cellSize.x + spacing.x), cellSize.x);
        }
        public override void SetLayoutVertical()
        {
            var children = rectChildren; var cols = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
                children[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, padding.top + (i / cols) * (cellSize.y + spacing.y), cellSize.y);
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays the rect's groups out at once (uGUI waits for the canvas update).</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            foreach (var g in rect.GetComponents<LayoutGroup>()) { g.SetLayoutHorizontal(); g.SetLayoutVertical(); }
        }
    }
}
