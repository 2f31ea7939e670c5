// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and BaseRaycaster (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        [System.NonSerialized] GameObject m_Selected;
        [System.NonSerialized] bool m_Selecting;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => s == null); return s_Systems.Count > 0 ? s_Systems[0] : null; }
            set { s_Systems.Remove(value); if (value != null) s_Systems.Insert(0, value); }
        }

        public bool alreadySelecting { get { return m_Selecting; } }
        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        // As Unity: deselect the old object (OnDeselect), then select the new one (OnSelect).
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting || selected == m_Selected) return;
            m_Selecting = true;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        // All hits under the pointer from every active raycaster, topmost first.
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in BaseRaycaster.all)
                if (r != null && r.IsActive()) r.Raycast(eventDataCurrentPosition, raycastResults);
            raycastResults.Sort((a, b) => a.module != b.module && a.module != null && b.module != null && a.module.sortOrderPriority != b.module.sortOrderPriority
                ? b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority)
                : a.depth != b.depth ? b.depth.CompareTo(a.depth) : a.index.CompareTo(b.index));
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            var data = new PointerEventData(this) { position = Input.mousePosition };
            var hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            return hits.Count > 0;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> all = new List<BaseRaycaster>();

        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable() { base.OnEnable(); all.RemoveAll(r => r == null); all.Add(this); }
        protected override void OnDisable() { all.Remove(this); base.OnDisable(); }
    }
}
