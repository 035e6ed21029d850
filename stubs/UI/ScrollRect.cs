// Stand-in for Unity's ScrollRect (UnityEngine.UI), written for this port. Dragging and the
// scroll wheel move the content, clamped at once to the viewport (no elasticity, no inertia).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private bool dragging;
        [NonSerialized] private Vector2 pointerStartLocalCursor;
        [NonSerialized] private Vector2 contentStartPosition;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged ??= new ScrollRectEvent(); set => m_OnValueChanged = value; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        protected override void OnDisable() { dragging = false; base.OnDisable(); }

        /// <summary>
        /// Empty here; Unity's ScrollRect resets its inertia velocity on a left press, and this one
        /// keeps no velocity.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            // The camera is null, which maps screen points as for a Screen Space Overlay canvas;
            // Unity passes the event's pressEventCamera instead.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out pointerStartLocalCursor)) return;
            contentStartPosition = m_Content.localPosition;
            dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out Vector2 localCursor)) return;
            MoveContentTo(contentStartPosition + (localCursor - pointerStartLocalCursor));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) dragging = false;
        }

        // Wheel up (positive y) shows what lies above: the content moves down.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0; }
            MoveContentTo((Vector2)m_Content.localPosition + delta * m_ScrollSensitivity);
        }

        // Moves the content (local position) along the enabled axes, then clamps it to the viewport.
        private void MoveContentTo(Vector2 target)
        {
            Vector3 old = m_Content.localPosition;
            if (!m_Horizontal) target.x = old.x;
            if (!m_Vertical) target.y = old.y;
            m_Content.localPosition = new Vector3(target.x, target.y, old.z);
            Vector2 offset = ClampOffset();
            Vector3 pos = m_Content.localPosition;
            m_Content.localPosition = new Vector3(pos.x + (m_Horizontal ? offset.x : 0f), pos.y + (m_Vertical ? offset.y : 0f), pos.z);
            // Listeners get Vector2.zero every time, whereas Unity's ScrollRect passes
            // normalizedPosition; this fires as soon as the content moves, not later in the frame
            // as Unity's does.
            if (m_Content.localPosition != old) onValueChanged.Invoke(Vector2.zero);
        }

        // How far the content must move to cover the viewport; content smaller than the viewport
        // counts as viewport-sized around its pivot (so a top pivot keeps it at the top).
        private Vector2 ClampOffset()
        {
            RectTransform view = viewRect;
            Rect v = view.rect;
            Rect c = m_Content.rect;
            Vector2 cMin = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMin, c.yMin)));
            Vector2 cMax = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMax, c.yMax)));
            Vector2 pivot = m_Content.pivot;
            Vector2 offset = Vector2.zero;
            float diffX = v.width - (cMax.x - cMin.x), diffY = v.height - (cMax.y - cMin.y);
            if (diffX > 0) { cMin.x -= diffX * pivot.x; cMax.x += diffX * (1 - pivot.x); }
            if (diffY > 0) { cMin.y -= diffY * pivot.y; cMax.y += diffY * (1 - pivot.y); }
            float minX = v.xMin - cMin.x, maxX = v.xMax - cMax.x, minY = v.yMin - cMin.y, maxY = v.yMax - cMax.y;
            offset.x = minX < -0.001f ? minX : maxX > 0.001f ? maxX : 0f;
            offset.y = maxY > 0.001f ? maxY : minY < -0.001f ? minY : 0f;
            return offset;
        }
    }
}
