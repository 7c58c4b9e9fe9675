// Stand-in for the engine's UI (UnityEngine Canvas/CanvasGroup and UnityEngine.UI): graphics keep
// their colour, texts their text, images their sprite; a Button invokes onClick when clicked while
// active and interactable. Nothing is drawn and no layout is computed.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }

        /// For raycasts: false when a disabled Canvas or a CanvasGroup that blocks raycasts is on t
        /// or above it. Otherwise: false when a CanvasGroup there is not interactable.
        internal static bool ParentsAllow(Transform t, bool raycast)
        {
            for (; t != null; t = t.parent)
            {
                var c = t.GetComponent<Canvas>();
                if (raycast && c != null && !c.enabled) return false;
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && !(raycast ? g.blocksRaycasts : g.interactable)) return false;
            }
            return true;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() => interactable && Canvas.ParentsAllow(transform, false);
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// What the event system calls on a tap that hits this button.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
