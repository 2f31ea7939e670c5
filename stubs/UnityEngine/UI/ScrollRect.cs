// Stand-in for Unity's UnityEngine.UI.ScrollRect and GraphicRaycaster (engine not available here).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Scroll position is the content's place over the viewport; dragging moves the content (kept inside
    // the viewport unless Unrestricted). Inertia is not simulated: velocity only holds what is set.
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        [System.Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public bool inertia = true;
        public RectTransform viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        [System.NonSerialized] Vector2 m_Velocity, m_PointerStartLocalCursor, m_ContentStartPosition;
        [System.NonSerialized] bool m_Dragging;

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public void StopMovement() { m_Velocity = Vector2.zero; }
        protected RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalizedPosition(0); } set { SetNormalizedPosition(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalizedPosition(1); } set { SetNormalizedPosition(value, 1); } }

        // View and content bounds in the view's space (content at least as large as the view, as Unity adjusts them).
        void GetBounds(int axis, out float vMin, out float vSize, out float cMin, out float cSize)
        {
            var vr = viewRect.rect;
            vMin = axis == 0 ? vr.xMin : vr.yMin;
            vSize = axis == 0 ? vr.width : vr.height;
            if (content == null) { cMin = vMin; cSize = vSize; return; }
            var cr = content.rect;
            Vector3 a = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMin, cr.yMin, 0)));
            Vector3 b = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(cr.xMax, cr.yMax, 0)));
            cMin = axis == 0 ? Mathf.Min(a.x, b.x) : Mathf.Min(a.y, b.y);
            cSize = axis == 0 ? Mathf.Abs(b.x - a.x) : Mathf.Abs(b.y - a.y);
            float excess = vSize - cSize;
            if (excess > 0)
            {
                float pivot = axis == 0 ? content.pivot.x : content.pivot.y;
                cMin -= excess * pivot;
                cSize = vSize;
            }
        }

        float GetNormalizedPosition(int axis)
        {
            GetBounds(axis, out float vMin, out float vSize, out float cMin, out float cSize);
            if (cSize <= vSize) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (cSize - vSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (content == null) return;
            Canvas.ForceUpdateCanvases();
            GetBounds(axis, out float vMin, out float vSize, out float cMin, out float cSize);
            float delta = vMin - value * (cSize - vSize) - cMin;
            if (Mathf.Abs(delta) <= 0.01f) return;
            var p = content.anchoredPosition;
            if (axis == 0) { p.x += delta; m_Velocity.x = 0; } else { p.y += delta; m_Velocity.y = 0; }
            content.anchoredPosition = p;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 local)) return;
            var old = content.anchoredPosition;
            var position = m_ContentStartPosition + (local - m_PointerStartLocalCursor);
            if (!horizontal) position.x = old.x;
            if (!vertical) position.y = old.y;
            if (movementType != MovementType.Unrestricted)
            {
                position.x += Offset(0, position.x - old.x);
                position.y += Offset(1, position.y - old.y);
            }
            if (position == old) return;
            content.anchoredPosition = position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        // How far the content moved by `delta` must come back to keep the view covered.
        float Offset(int axis, float delta)
        {
            if (axis == 0 ? !horizontal : !vertical) return 0;
            GetBounds(axis, out float vMin, out float vSize, out float cMin, out float cSize);
            float min = cMin + delta, max = cMin + cSize + delta;
            if (min > vMin) return vMin - min;
            if (max < vMin + vSize) return vMin + vSize - max;
            return 0;
        }

        protected override void OnDisable() { m_Dragging = false; m_Velocity = Vector2.zero; base.OnDisable(); }
    }

    // Finds the graphics of its canvas under a screen point (raycastTarget on, rect containing the point).
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override Camera eventCamera
        {
            get
            {
                var c = GetComponent<Canvas>();
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
            }
        }

        public override int sortOrderPriority
        {
            get { var c = GetComponent<Canvas>(); return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var graphics = GetComponentsInChildren<Graphic>();
            var cam = eventCamera;
            for (int i = 0; i < graphics.Length; i++)
            {
                var g = graphics[i];
                if (!g.raycastTarget || !g.isActiveAndEnabled || g.rectTransform == null) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                if (!g.Raycast(eventData.position, cam)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, depth = i, index = resultAppendList.Count,
                    screenPosition = eventData.position, worldPosition = new Vector3(eventData.position.x, eventData.position.y, g.transform.position.z)
                });
            }
        }
    }
}
