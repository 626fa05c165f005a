// Stand-in for the Unity engine: the event system (pointer-over-UI tests and pointer enter/exit), hit-testing UI rectangles in screen pixels.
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

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub. Unity keeps it on the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public int pointerId;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private static GameObject s_hovered;

        internal static void Reset()
        {
            current = null;
            s_hovered = null;
        }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        // pointerId: a touch's fingerId; when no touch has it, the mouse position is used.
        public bool IsPointerOverGameObject(int pointerId)
        {
            // This stub answers by hit-testing Graphic rectangles at the pointer's current
            // position. Unity asks the current input module about the result of its last raycast.
            return Raycast(Input.PointerPosition(pointerId)) != null;
        }

        // The topmost raycast-target Graphic under a screen point: highest canvas sorting order,
        // then last in hierarchy order.
        internal static Graphic Raycast(Vector2 point)
        {
            Graphic best = null;
            int bestOrder = 0;
            List<int> bestPath = null;
            foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !Contains(g.rectTransform, point) || CanvasGroup.Blocks(g.transform, false))
                {
                    continue;
                }
                int order = SortingOrder(g.transform);
                List<int> path = HierarchyPath(g.transform);
                // Only canvas sorting order and hierarchy order rank hits here. Unity's graphic
                // raycaster also weighs camera depth and sorting layers.
                if (best == null || order > bestOrder || (order == bestOrder && Compare(path, bestPath) > 0))
                {
                    best = g;
                    bestOrder = order;
                    bestPath = path;
                }
            }
            return best;
        }

        private static bool Contains(RectTransform rt, Vector2 point)
        {
            if (rt == null)
            {
                return false;
            }
            Rect r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            Vector3 b = rt.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            Vector3 c = rt.TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            Vector3 d = rt.TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
            float minX = Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x));
            float maxX = Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x));
            float minY = Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y));
            float maxY = Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y));
            return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
        }

        private static int SortingOrder(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled && (c.overrideSorting || t.parent == null))
                {
                    return c.sortingOrder;
                }
            }
            return 0;
        }

        private static List<int> HierarchyPath(Transform t)
        {
            var path = new List<int>();
            for (; t != null; t = t.parent)
            {
                // Scene roots are ordered by creation.
                path.Insert(0, t.parent is null ? EngineHost.objects.IndexOf(t.gameObject) : t.GetSiblingIndex());
            }
            return path;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i].CompareTo(b[i]);
                }
            }
            return a.Count.CompareTo(b.Count);
        }

        // Once per frame, after the new input: sends exit to the handlers on the previously
        // hovered object and its parents that the new one does not share, and enter to the new
        // object's side of the hierarchy.
        internal static void UpdatePointer()
        {
            if (current == null)
            {
                return;
            }
            // Only one pointer is tracked here: the first touch, or else the mouse. Unity's input
            // modules track enter and exit separately for each pointer.
            Vector2 pos = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;
            Graphic hit = Raycast(pos);
            GameObject now = hit != null ? hit.gameObject : null;
            GameObject old = s_hovered ? s_hovered : null; // null when destroyed since the last frame
            if (now == old)
            {
                return;
            }
            s_hovered = now;
            var data = new PointerEventData(current) { position = pos, pointerId = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1 };
            List<Transform> oldChain = Chain(old);
            List<Transform> newChain = Chain(now);
            foreach (Transform t in oldChain)
            {
                if (!newChain.Contains(t))
                {
                    foreach (Component c in t.GetComponents<Component>())
                    {
                        if (c is IPointerExitHandler h && Receives(c))
                        {
                            h.OnPointerExit(data);
                        }
                    }
                }
            }
            foreach (Transform t in newChain)
            {
                if (!oldChain.Contains(t))
                {
                    foreach (Component c in t.GetComponents<Component>())
                    {
                        if (c is IPointerEnterHandler h && Receives(c))
                        {
                            h.OnPointerEnter(data);
                        }
                    }
                }
            }
        }

        private static List<Transform> Chain(GameObject go)
        {
            var chain = new List<Transform>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                chain.Add(t);
            }
            return chain;
        }

        private static bool Receives(Component c)
        {
            return c != null && (!(c is Behaviour b) || b.isActiveAndEnabled);
        }
    }
}
