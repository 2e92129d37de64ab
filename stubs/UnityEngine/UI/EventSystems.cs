// Stand-in for UnityEngine.EventSystems (engine module, see README): UIBehaviour, EventSystem,
// input modules, event data and the pointer handler interfaces. A host or test clicks a UI object
// with EventSystem.Click(gameObject), which runs its click handlers. With no layout to trace a
// pointer through, the current EventSystem drags the first touch over the active ScrollRect.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem != null ? eventSystem.currentInputModule : null; }
        public BaseInputModule currentInputModule { get; }
        public GameObject selectedObject { get; set; }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { systems.RemoveAll(s => !s); return systems.FirstOrDefault(s => s.isActiveAndEnabled); }
            set { if (value != null) { systems.Remove(value); systems.Insert(0, value); } }
        }

        public GameObject currentSelectedGameObject { get; private set; }
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        protected virtual void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        protected virtual void OnDisable() => systems.Remove(this);

        IDragHandler m_Dragged;

        /// <summary>The first touch's moves are drag events for the active ScrollRect, begun when the
        /// touch begins and ended when it lifts.</summary>
        protected virtual void Update()
        {
            if (current != this) return;
            if (Input.touchCount == 0) { EndDrag(null); return; }
            var touch = Input.GetTouch(0);
            var data = new PointerEventData(this) { pointerId = touch.fingerId, position = touch.position, delta = touch.deltaPosition };
            if (m_Dragged == null && touch.phase == TouchPhase.Began)
            {
                var scroll = FindObjectOfType<UI.ScrollRect>();
                if (scroll != null && scroll.isActiveAndEnabled)
                {
                    m_Dragged = scroll;
                    data.pointerDrag = scroll.gameObject;
                    scroll.OnBeginDrag(data);
                }
            }
            if (m_Dragged == null) return;
            if (touch.deltaPosition != Vector2.zero) m_Dragged.OnDrag(data);
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) EndDrag(data);
        }

        void EndDrag(PointerEventData data)
        {
            if (m_Dragged is IEndDragHandler end && m_Dragged is Behaviour b && b) end.OnEndDrag(data ?? new PointerEventData(this));
            m_Dragged = null;
        }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        /// <summary>
        /// The event data is ignored and the object is only stored; Unity's EventSystem also sends
        /// deselect and select events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => currentSelectedGameObject = selected;
        /// <summary>
        /// Always false here, so UI never blocks touch or click handling; Unity returns true when
        /// the pointer is over an object hit by a raycaster.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;

        /// <summary>Host/test: a pointer press and release on the object, as a tap would give
        /// (down, up, click handlers of the object's enabled behaviours, in that order).</summary>
        public static void Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return;
            var data = new PointerEventData(current) { pointerPress = target, clickCount = 1 };
            foreach (var h in target.GetComponents<IPointerDownHandler>()) if (Live(h)) h.OnPointerDown(data);
            foreach (var h in target.GetComponents<IPointerUpHandler>()) if (Live(h)) h.OnPointerUp(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>()) if (Live(h)) h.OnPointerClick(data);
        }

        static bool Live(object handler) => !(handler is Behaviour b) || b.isActiveAndEnabled;
    }
}
