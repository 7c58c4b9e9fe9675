// Stand-in for the engine's event system (UnityEngine.EventSystems): EventSystem.current and a
// RaycastAll that hits every active UI object whose rect (centre = transform.position, size =
// sizeDelta) holds the screen point, on an enabled nearest Canvas if any, top-most (latest
// created) first; EventTrigger entries.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Enabled EventSystems list themselves, so current follows enable order; RaycastAll ignores
    /// that list and turns each hit's reversed scan position into its distance.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();

        /// The last enabled event system, or null.
        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Count > 0 ? _systems[_systems.Count - 1] : null;
            }
        }

        void OnEnable() { _systems.Remove(this); _systems.Add(this); }
        void OnDisable() => _systems.Remove(this);

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var hits = new List<GameObject>();
            foreach (var go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                var g = go.GetComponent<Graphic>();
                var b = go.GetComponent<Button>();
                if (!((g != null && g.enabled) || (b != null && b.enabled))) continue;
                // The rect is centred on the position with size sizeDelta, so pivot, scale,
                // rotation and raycastTarget are ignored, unlike the engine's GraphicRaycaster.
                Vector3 p = rt.position;
                if (Math.Abs(eventData.position.x - p.x) > rt.sizeDelta.x / 2 ||
                    Math.Abs(eventData.position.y - p.y) > rt.sizeDelta.y / 2) continue;
                var canvas = go.GetComponentInParent<Canvas>();
                if (canvas != null && !canvas.enabled) continue;
                hits.Add(go);
            }
            hits.Reverse();
            for (int i = 0; i < hits.Count; i++)
                raycastResults.Add(new RaycastResult { gameObject = hits[i], distance = i });
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public enum EventTriggerType { PointerDown, PointerUp, PointerClick }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();
    }
}
