// Stand-in for Unity's UI layout (UnityEngine.UI LayoutElement, LayoutGroup, Horizontal/Vertical/
// Grid layout groups, LayoutRebuilder; UnityEngine RectOffset and TextAnchor), written for this port.
// A group places its active children that do not ignore layout: stacked by size with spacing from
// its top (vertical) or left (horizontal) edge, within the padding, by the child's local position
// (pivot counted). A child's size is its LayoutElement's preferred size (at least its min size),
// else its own rect size; it is applied only where the group controls that axis. The cross axis is
// filled when childForceExpand is on; the main axis is not expanded.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public enum TextAnchor { UpperLeft }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1;

        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        [NonSerialized] private List<RectTransform> m_RectChildren;

        public RectOffset padding { get => m_Padding ??= new RectOffset(); set => m_Padding = value; }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren ??= new List<RectTransform>();

        // Layout runs when the canvases are about to render (each frame and on ForceUpdateCanvases).
        protected override void OnEnable() { base.OnEnable(); Canvas.willRenderCanvases += OnWillRenderCanvases; }
        protected override void OnDisable() { Canvas.willRenderCanvases -= OnWillRenderCanvases; base.OnDisable(); }

        private void OnWillRenderCanvases()
        {
            if (this == null) { Canvas.willRenderCanvases -= OnWillRenderCanvases; return; }
            if (isActiveAndEnabled) LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        internal void Rebuild()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            for (int i = 0; i < rectTransform.childCount; i++)
            {
                var child = rectTransform.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy) continue;
                bool ignore = false;
                foreach (var element in child.GetComponents<LayoutElement>())
                    if (element.isActiveAndEnabled && element.ignoreLayout) ignore = true;
                if (!ignore) rectChildren.Add(child);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected static float Axis(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        // The child's wanted size on the axis: LayoutElement preferred (at least min), else min, else
        // its rect size.
        protected static void GetChildSizes(RectTransform child, int axis, out float min, out float preferred)
        {
            min = -1; preferred = -1;
            foreach (var e in child.GetComponents<LayoutElement>())
            {
                if (!e.isActiveAndEnabled) continue;
                min = Math.Max(min, axis == 0 ? e.minWidth : e.minHeight);
                preferred = Math.Max(preferred, axis == 0 ? e.preferredWidth : e.preferredHeight);
            }
            if (preferred < 0) preferred = min >= 0 ? min : (axis == 0 ? child.rect.width : child.rect.height);
            if (min < 0) min = 0;
            preferred = Math.Max(preferred, min);
        }

        // Share of the free space that goes before the children on the axis (0 left/top, 1 right/bottom).
        protected float GetAlignmentOnAxis(int axis) => axis == 0 ? ((int)m_ChildAlignment % 3) * 0.5f : ((int)m_ChildAlignment / 3) * 0.5f;

        protected float InnerSize(int axis) => axis == 0 ? rectTransform.rect.width - padding.horizontal : rectTransform.rect.height - padding.vertical;

        // Sets the child's size on the axis (when size >= 0) and puts it 'offset' in from the left
        // (axis 0) or top (axis 1) edge of this rect.
        protected void SetChildAlongAxis(RectTransform child, int axis, float offset, float size = -1)
        {
            if (child == null) return;
            if (size >= 0) child.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size);
            else size = axis == 0 ? child.rect.width : child.rect.height;
            Rect r = rectTransform.rect;
            Vector3 p = child.localPosition;
            if (axis == 0) p.x = r.xMin + offset + size * child.pivot.x;
            else p.y = r.yMax - offset - size * (1f - child.pivot.y);
            child.localPosition = p;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing = 0;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

        public override void CalculateLayoutInputVertical() { }

        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            bool control = axis == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expand = axis == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            float inner = InnerSize(axis);
            float alignment = GetAlignmentOnAxis(axis);
            float start = axis == 0 ? padding.left : padding.top;
            var children = rectChildren;

            if ((axis == 1) != isVertical)
            {
                // Cross axis: each child on its own, filled when expanding, else its wanted size
                // (no more than the room there is).
                foreach (var child in children)
                {
                    GetChildSizes(child, axis, out float min, out float preferred);
                    float size = control ? Math.Max(min, expand ? inner : Math.Min(inner, preferred)) : (axis == 0 ? child.rect.width : child.rect.height);
                    SetChildAlongAxis(child, axis, start + (inner - size) * alignment, control ? size : -1);
                }
                return;
            }

            // Main axis: stacked in order with spacing.
            var sizes = new float[children.Count];
            float total = 0;
            for (int i = 0; i < children.Count; i++)
            {
                GetChildSizes(children[i], axis, out _, out float preferred);
                sizes[i] = control ? preferred : (axis == 0 ? children[i].rect.width : children[i].rect.height);
                total += sizes[i] + (i > 0 ? m_Spacing : 0);
            }
            float pos = start + (inner - total) * alignment;
            for (int i = 0; i < children.Count; i++)
            {
                SetChildAlongAxis(children[i], axis, pos, control ? sizes[i] : -1);
                pos += sizes[i] + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, false); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    // Cells of cellSize, filled row by row from the top left.
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] protected int m_ConstraintCount = 2;

        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { SetCellsAlongAxis(0); }
        public override void SetLayoutVertical() { SetCellsAlongAxis(1); }

        private int Columns()
        {
            int n = rectChildren.Count;
            if (m_Constraint == Constraint.FixedColumnCount) return Math.Max(1, m_ConstraintCount);
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (n + m_ConstraintCount - 1) / Math.Max(1, m_ConstraintCount));
            return Math.Max(1, (int)Math.Floor((InnerSize(0) + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        private void SetCellsAlongAxis(int axis)
        {
            int n = rectChildren.Count;
            if (n == 0) return;
            int columns = Columns();
            int rows = (n + columns - 1) / columns;
            int count = axis == 0 ? Math.Min(columns, n) : rows;
            float cell = Axis(m_CellSize, axis), gap = Axis(m_Spacing, axis);
            float required = count * cell + (count - 1) * gap;
            float start = (axis == 0 ? padding.left : padding.top) + (InnerSize(axis) - required) * GetAlignmentOnAxis(axis);
            for (int i = 0; i < n; i++)
            {
                int index = axis == 0 ? i % columns : i / columns;
                SetChildAlongAxis(rectChildren[i], axis, start + index * (cell + gap), cell);
            }
        }
    }

    public static class LayoutRebuilder
    {
        // Lays out, parents first, every active and enabled layout group in layoutRoot and below it.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (var group in layoutRoot.GetComponentsInChildren<LayoutGroup>())
                if (group.isActiveAndEnabled) group.Rebuild();
        }
    }
}
