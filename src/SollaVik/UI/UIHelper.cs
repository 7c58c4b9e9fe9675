/*
 * Static helpers for UI input. The two AddListener overloads attach a callback to a UI element
 * through its EventTrigger, adding that component when it is missing. RemoveListeners takes one
 * entry back out by event type. HasHitUI tells whether a screen position is over anything on the
 * "UI" layer.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

namespace SollaVik.UI
{
    public class UIHelper
    {
        public UIHelper() { }
        /// <summary>
        /// Each call appends a new entry, even when one for the same event type exists, so calling
        /// it twice makes the action run twice per event. This overload ignores the event data.
        /// </summary>
        public static void AddListener(UIBehaviour behaviour, EventTriggerType triggerType, UnityAction action)
        {
            EventTrigger trigger = behaviour.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = behaviour.gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
            triggerEvent.AddListener(
                (eventData) => {
                    action();
                }
            );

            EventTrigger.Entry entry = new EventTrigger.Entry()
            {
                callback = triggerEvent,
                eventID = triggerType
            };

            // The list can be null, for example on a component just added, so it is created before
            // the entry is appended.
            if(trigger.triggers == null)
            {
                trigger.triggers = new List<EventTrigger.Entry>();
            }

            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Same as the overload above, but passes the event data on to the action.
        /// </summary>
        public static void AddListener(UIBehaviour behaviour, EventTriggerType triggerType, UnityAction<BaseEventData> action)
        {
            EventTrigger trigger = behaviour.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = behaviour.gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.TriggerEvent triggerEvent = new EventTrigger.TriggerEvent();
            triggerEvent.AddListener(
                (eventData) => {
                    action(eventData);
                }
            );

            EventTrigger.Entry entry = new EventTrigger.Entry()
            {
                callback = triggerEvent,
                eventID = triggerType
            };

            if (trigger.triggers == null)
            {
                trigger.triggers = new List<EventTrigger.Entry>();
            }

            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Removes only the first entry whose event ID matches; after two AddListener calls for the
        /// same type, one entry stays. A missing entry is silently ignored.
        /// </summary>
        public static void RemoveListeners(UIBehaviour behaviour, EventTriggerType triggerType)
        {
            EventTrigger trigger = behaviour.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                D.LogWarning(behaviour.name + " is missing the EventTrigger component. Can't remove event " + triggerType.ToString());
                return;
            }

            EventTrigger.Entry entryToRemove = null;
            // The loop breaks out before removing, so the list is never changed while it is being
            // enumerated.
            foreach (var entry in trigger.triggers)
            {
                if (entry.eventID == triggerType)
                {
                    entryToRemove = entry;
                    break;
                }
            }

            if (entryToRemove == null)
            {
                return;
            }

            trigger.triggers.Remove(entryToRemove);
        }

        /// <summary>
        /// Raycasts through every raycaster of the current EventSystem at the screen position. It
        /// returns false when there is no EventSystem, or when no hit is on the layer named "UI",
        /// which includes the case where no such layer exists.
        /// </summary>
        public static bool HasHitUI(Vector2 screenPosition)
        {
            if (EventSystem.current == null)
            {
                return false;
            }

            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = screenPosition;

            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);

            bool r = false;
            for (int i = 0, max = raycastResults.Count; i < max; ++i)
            {
                if (raycastResults[i].gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    r = true;
                    break;
                }
            }

            return r;
        }
    }
}
