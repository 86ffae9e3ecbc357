// Stand-in for UnityEngine.EventSystems (no rendering): EventSystem.current, RaycastAll over the UI
// (active raycast-target Graphics whose rectangle, clipped by RectMask2D, lies under the pointer,
// topmost first), the pointer handler interfaces, selection, and once a frame the mouse and keyboard
// events: enter/exit, down, drag, up and click (so a press and release on a Button fires it), and
// typed text for the focused InputField.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    /// <summary>
    /// Only these eight of Unity's trigger types exist here; Unity's enum also has Drop, Scroll,
    /// BeginDrag, EndDrag, Submit and others, so Select and Deselect have other numbers there.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        PointerClick,
        Drag,
        Select,
        Deselect,
    }

    /// <summary>Calls the callbacks of its entries when their pointer or selection event happens on it.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IDragHandler, ISelectHandler, IDeselectHandler
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        private void Fire(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id)
                    entry.callback?.Invoke(data);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Fire(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Fire(EventTriggerType.Deselect, eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub; Unity's BaseEventData keeps it and
        /// adds members such as selectedObject, currentInputModule, used and Use, none of which
        /// exist here.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public List<GameObject> hovered { get; } = new List<GameObject>();
    }

    /// <summary>
    /// Unity's RaycastResult also has module, distance, worldNormal and isValid; none of them exist
    /// in this stub.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public override string ToString() => gameObject is null ? "(none)" : gameObject.name;
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        [NonSerialized]
        private GameObject m_Selected;

        [NonSerialized]
        private PointerEventData m_Pointer;

        /// <summary>The scene's event system; one is made when the scene has none.</summary>
        public static EventSystem current
        {
            // Unlike Unity, where current stays null until an EventSystem is enabled, this getter
            // makes a GameObject named EventSystem with one when there is none or it was
            // destroyed.
            get
            {
                if (Object.IsNull(s_Current))
                    s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }

        public GameObject currentSelectedGameObject => Object.IsNull(m_Selected) ? null : m_Selected;

        public bool alreadySelecting { get; private set; }

        internal override void EngineEnable()
        {
            if (Object.IsNull(s_Current) || !s_Current.isActiveAndEnabled)
                s_Current = this;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection is in progress returns silently here, whereas Unity
            // logs an error before returning.
            if (alreadySelecting || ReferenceEquals(selected, m_Selected))
                return;
            alreadySelecting = true;
            try
            {
                GameObject old = currentSelectedGameObject;
                m_Selected = selected;
                Execute<IDeselectHandler>(old, h => h.OnDeselect(pointer));
                Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        /// <summary>Raycast-target UI under the pointer, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<(Graphic g, Canvas root, List<int> path)> hits = new List<(Graphic, Canvas, List<int>)>();
            Vector2 p = eventData.position;
            foreach (Graphic g in new List<Graphic>(Graphic.s_Active))
            {
                if (Object.IsNull(g) || !g.raycastTarget || !g.isActiveAndEnabled || !(g.transform is RectTransform rt))
                    continue;
                Canvas nearest = null, root = null;
                bool clipped = false;
                List<int> path = new List<int>();
                for (Transform t = rt; !(t is null); t = t.m_Parent)
                {
                    path.Insert(0, t.GetSiblingIndex());
                    foreach (Component c in t.m_GameObject.m_Components)
                    {
                        if (c is Canvas cv && cv.isActiveAndEnabled)
                        {
                            nearest ??= cv;
                            root = cv;
                        }
                        else if (c is RectMask2D mask && mask.isActiveAndEnabled && !ReferenceEquals(t, rt) && !Contains((RectTransform)t, p))
                        {
                            clipped = true;
                        }
                    }
                }
                if (nearest is null || clipped)
                    continue;
                // Graphics are found directly rather than through raycasters: a screen space
                // canvas takes hits without any GraphicRaycaster, unlike Unity, and CanvasGroup
                // blocking and alpha hit testing are not checked.
                if (root.renderMode == RenderMode.WorldSpace && nearest.GetComponent<GraphicRaycaster>() is null)
                    continue;
                if (!Contains(rt, p))
                    continue;
                path.Insert(0, PlayerLoop.s_Objects.IndexOf(root.transform.root.gameObject));
                hits.Add((g, root, path));
            }
            hits.Sort((a, b) =>
            {
                int ka = a.root.renderMode == RenderMode.WorldSpace ? 0 : 1, kb = b.root.renderMode == RenderMode.WorldSpace ? 0 : 1;
                if (ka != kb)
                    return kb.CompareTo(ka);
                if (a.root.sortingOrder != b.root.sortingOrder)
                    return b.root.sortingOrder.CompareTo(a.root.sortingOrder);
                return -ComparePaths(a.path, b.path);
            });
            for (int i = 0; i < hits.Count; i++)
            {
                raycastResults.Add(new RaycastResult
                {
                    gameObject = hits[i].g.gameObject,
                    index = i,
                    depth = hits.Count - i,
                    sortingOrder = hits[i].root.sortingOrder,
                    screenPosition = p,
                    worldPosition = hits[i].g.transform.position,
                });
            }
        }

        private static int ComparePaths(List<int> a, List<int> b)
        {
            for (int i = 0; i < Math.Min(a.Count, b.Count); i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return a.Count.CompareTo(b.Count);
        }

        /// <summary>
        /// Screen corners of a UI rectangle: world space is screen space under a screen canvas; a world
        /// space canvas goes through its camera.
        /// </summary>
        internal static bool ScreenCorners(RectTransform rt, Vector2[] result)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Canvas root = null;
            for (Transform t = rt; !(t is null); t = t.m_Parent)
                root = t.m_GameObject.GetComponent<Canvas>() ?? root;
            Camera cam = null;
            // Only world space canvases go through a camera here; any other render mode takes
            // world corners as screen points, so a Screen Space Camera canvas is not projected
            // through its camera as it is in Unity.
            if (!(root is null) && root.renderMode == RenderMode.WorldSpace)
            {
                cam = root.worldCamera ? root.worldCamera : Camera.main;
                if (cam is null)
                    return false;
            }
            for (int i = 0; i < 4; i++)
                result[i] = cam is null ? (Vector2)corners[i] : (Vector2)cam.WorldToScreenPoint(corners[i]);
            return true;
        }

        internal static bool Contains(RectTransform rt, Vector2 p)
        {
            Vector2[] c = new Vector2[4];
            if (!ScreenCorners(rt, c))
                return false;
            float sign = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = c[i], b = c[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (Math.Abs(cross) < 1e-9f)
                {
                    if (Vector2.Dot(p - a, p - b) > 0)
                        return false;
                    continue;
                }
                if (sign == 0)
                    sign = Math.Sign(cross);
                else if (Math.Sign(cross) != sign)
                    return false;
            }
            return sign != 0;
        }

        private static bool HasHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            foreach (Component c in go.m_Components)
            {
                if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    return true;
            }
            return false;
        }

        /// <summary>The object itself or the nearest parent with an enabled handler of type T.</summary>
        public static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go?.transform; !(t is null); t = t.m_Parent)
            {
                if (HasHandler<T>(t.m_GameObject))
                    return t.m_GameObject;
            }
            return null;
        }

        internal static bool Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (Object.IsNull(go))
                return false;
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    any = true;
                    PlayerLoop.Call(() => call(handler));
                }
            }
            return any;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(go);
            Execute(handler, call);
            return handler;
        }

        /// <summary>The input module's work for this frame (left button only).</summary>
        internal static void ProcessFrame()
        {
            EventSystem es = current;
            if (!es.isActiveAndEnabled)
                return;
            PointerEventData data = es.m_Pointer ??= new PointerEventData(es);
            Vector2 pos = Input.mousePosition;
            data.delta = pos - data.position;
            data.position = pos;
            List<RaycastResult> hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            RaycastResult top = hits.Count > 0 ? hits[0] : new RaycastResult();
            data.pointerCurrentRaycast = top;
            GameObject over = top.gameObject;

            es.HandleEnterExit(data, over);

            if (Input.GetMouseButtonDown(0))
            {
                data.pressPosition = pos;
                data.eligibleForClick = true;
                if (!ReferenceEquals(GetEventHandler<ISelectHandler>(over), es.currentSelectedGameObject))
                    es.SetSelectedGameObject(null, data);
                GameObject press = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(data));
                data.pointerPress = press ?? GetEventHandler<IPointerClickHandler>(over);
                data.pointerDrag = GetEventHandler<IDragHandler>(over);
            }
            // OnDrag fires on any movement while the button is held, with no drag threshold and no
            // begin or end drag calls, unlike Unity.
            if (Input.GetMouseButton(0) && !Object.IsNull(data.pointerDrag) && data.delta.sqrMagnitude > 0)
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            if (Input.GetMouseButtonUp(0))
            {
                GameObject press = data.pointerPress;
                Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
                if (!Object.IsNull(press) && data.eligibleForClick && ReferenceEquals(press, GetEventHandler<IPointerClickHandler>(over)))
                {
                    // clickCount only grows in this stub; Unity's input module sets it back to 1
                    // when more than 0.3 s have passed since the last click.
                    data.clickCount++;
                    Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
                }
                data.pointerPress = null;
                data.pointerDrag = null;
                data.eligibleForClick = false;
            }

            if (es.currentSelectedGameObject?.GetComponent<InputField>() is InputField field && field.isFocused)
                field.ProcessKeyboard();
        }

        private void HandleEnterExit(PointerEventData data, GameObject over)
        {
            List<GameObject> now = new List<GameObject>();
            for (Transform t = over?.transform; !(t is null); t = t.m_Parent)
                now.Add(t.m_GameObject);
            foreach (GameObject old in data.hovered.ToArray())
            {
                if (!now.Contains(old))
                    Execute<IPointerExitHandler>(old, h => h.OnPointerExit(data));
            }
            foreach (GameObject go in now)
            {
                if (!data.hovered.Contains(go))
                    Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            }
            data.hovered.Clear();
            data.hovered.AddRange(now);
            data.pointerEnter = over;
        }
    }
}
