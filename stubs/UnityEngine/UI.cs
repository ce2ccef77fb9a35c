// Stand-in for the Unity engine's UI (not Unity itself): canvases, graphics, buttons, scroll views, layout groups,
// events and pointer data, holding the state the game's scripts set and read.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Mask : Behaviour
    {
    }

    public class Button : Behaviour
    {
        // The On Click list that the editor stores (a layout's onClick=): a copy made by Instantiate calls the copy's
        // objects. Listeners added at run time stay with this button: a copy starts with none.
        [SerializeField]
        internal PersistentCall[] persistentCalls = new PersistentCall[0];
        private ButtonClickedEvent clickedEvent;

        public ButtonClickedEvent onClick { get { return clickedEvent ?? (clickedEvent = new ButtonClickedEvent { persistentCalls = persistentCalls }); } }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    // Dragging moves the content with the pointer on the enabled axes, kept over the viewport.
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        private Vector2 pointerStart;
        private Vector2 contentStart;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        private RectTransform ViewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        public float horizontalNormalizedPosition
        {
            get
            {
                ContentBounds(out Rect view, out Rect bounds);
                return Normalized(view.xMin, bounds.xMin, bounds.width - view.width);
            }
            set
            {
                ContentBounds(out Rect view, out Rect bounds);
                float target = view.xMin - value * (bounds.width - view.width);
                content.anchoredPosition = new Vector2(content.anchoredPosition.x + target - bounds.xMin, content.anchoredPosition.y);
            }
        }

        // Read by the host's screen print: 0 with the content's bottom at the view's, 1 with its top at the view's.
        public float verticalNormalizedPosition
        {
            get
            {
                ContentBounds(out Rect view, out Rect bounds);
                return Normalized(view.yMin, bounds.yMin, bounds.height - view.height);
            }
        }

        private static float Normalized(float viewMin, float min, float hidden)
        {
            if (hidden <= 0) return viewMin > min ? 1 : 0;
            return (viewMin - min) / hidden;
        }

        // The viewport's rect and the content's, both in the viewport's space.
        private void ContentBounds(out Rect view, out Rect bounds)
        {
            view = ViewRect.rect;
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            Vector2 min = ViewRect.InverseTransformPoint(corners[0]);
            Vector2 max = ViewRect.InverseTransformPoint(corners[2]);
            bounds = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = Vector2.zero;
            pointerStart = ViewRect.InverseTransformPoint(eventData.position);
            contentStart = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 offset = (Vector2)ViewRect.InverseTransformPoint(eventData.position) - pointerStart;
            Vector2 before = content.anchoredPosition;
            content.anchoredPosition = contentStart + new Vector2(horizontal ? offset.x : 0, vertical ? offset.y : 0);
            ContentBounds(out Rect view, out Rect bounds);
            float x = horizontal ? Overhang(view.xMin, view.xMax, bounds.xMin, bounds.xMax, false) : 0;
            float y = vertical ? Overhang(view.yMin, view.yMax, bounds.yMin, bounds.yMax, true) : 0;
            content.anchoredPosition += new Vector2(x, y);
            velocity = (content.anchoredPosition - before) / Time.deltaTime;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        // The shift that keeps the content over the view: content shorter than the view keeps to its start
        // (left, or top when vertical); longer content may leave no gap.
        private static float Overhang(float viewMin, float viewMax, float min, float max, bool fromTop)
        {
            if (max - min <= viewMax - viewMin) return fromTop ? viewMax - max : viewMin - min;
            if (min > viewMin) return viewMin - min;
            if (max < viewMax) return viewMax - max;
            return 0;
        }
    }

    // Stand-in for Unity's layout groups: lines the active children up from the container's top-left corner, each
    // at its own sizeDelta, and makes the container as long as the line (what a ContentSizeFitter beside the group
    // does in Unity). The engine lays out once a frame, before LateUpdate.
    public abstract class HorizontalOrVerticalLayoutGroup : Behaviour
    {
        internal abstract bool isHorizontal { get; }

        internal static void LayOut(GameObject go)
        {
            HorizontalOrVerticalLayoutGroup group = go.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (group != null) group.Arrange();
            foreach (Transform child in go.transform.children) LayOut(child.gameObject);
        }

        private void Arrange()
        {
            var container = (RectTransform)transform;
            float length = 0;
            foreach (Transform item in container.children)
            {
                if (!item.gameObject.activeSelf) continue;
                var child = (RectTransform)item;
                child.anchorMin = child.anchorMax = new Vector2(0, 1);
                Vector2 size = child.sizeDelta;
                child.anchoredPosition = isHorizontal
                    ? new Vector2(length + size.x * child.pivot.x, -size.y * (1 - child.pivot.y))
                    : new Vector2(size.x * child.pivot.x, -(length + size.y * (1 - child.pivot.y)));
                length += isHorizontal ? size.x : size.y;
            }
            container.sizeDelta = isHorizontal ? new Vector2(length, container.sizeDelta.y) : new Vector2(container.sizeDelta.x, length);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool isHorizontal { get { return true; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool isHorizontal { get { return false; } }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // One call of an On Click list: a public method of an object or of one of its components, with at most one
    // bool, int or text argument.
    internal sealed class PersistentCall
    {
        internal Object target;
        internal string methodName;
        internal object argument;

        // The same call on the copy of its target, where Instantiate copied it.
        internal PersistentCall CopyFor(Dictionary<Object, Object> copies)
        {
            return new PersistentCall { target = copies.TryGetValue(target, out Object copy) ? copy : target, methodName = methodName, argument = argument };
        }

        internal void Invoke()
        {
            Type[] types = argument == null ? Type.EmptyTypes : new[] { argument.GetType() };
            target.GetType().GetMethod(methodName, types).Invoke(target, argument == null ? null : new[] { argument });
        }
    }

    public class UnityEvent
    {
        internal PersistentCall[] persistentCalls = new PersistentCall[0];
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // The stored calls first, then the listeners added at run time.
        public void Invoke()
        {
            foreach (PersistentCall call in persistentCalls) call.Invoke();
            foreach (UnityAction listener in listeners.ToArray()) listener();
        }
    }
}

namespace UnityEngine.EventSystems
{
    // Filled in by the host, which plays the event system.
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public int pointerId;
        public RaycastResult pointerCurrentRaycast;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
