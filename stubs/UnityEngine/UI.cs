// Stand-in for the Unity engine: UI components (graphics, button, canvas, layout values) and UnityEvent; nothing is drawn or laid out.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        // Runtime listeners are not serialized, so a clone starts with none.
        [NonSerialized] private List<UnityAction> m_Calls;

        public void AddListener(UnityAction call)
        {
            (m_Calls ?? (m_Calls = new List<UnityAction>())).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Calls?.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Calls?.Clear();
        }

        public void Invoke()
        {
            if (m_Calls == null)
            {
                return;
            }
            // A copy, so listeners may add or remove listeners while being called.
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
        public Camera worldCamera; // null: screen-space overlay
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
        public bool interactable = true;

        // True when an enabled CanvasGroup on the object or a parent has the given flag off.
        internal static bool Blocks(Transform t, bool checkInteractable)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && (!g.blocksRaycasts || (checkInteractable && !g.interactable)))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            // Intersect the camera ray with the rect's plane.
            Vector3 normal = rect.rotation * Vector3.forward;
            Vector3 origin = cam.transform.position;
            Vector3 dir = cam.ScreenDirection(screenPoint);
            float denom = Vector3.Dot(dir, normal);
            worldPoint = Vector3.zero;
            if (Mathf.Abs(denom) < 1e-6f)
            {
                return false;
            }
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            if (t < 0f)
            {
                return false;
            }
            worldPoint = origin + dir * t;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }

        // A click as a finger would make it: fires only on an active, enabled, interactable button
        // that no parent CanvasGroup makes non-interactable or transparent to raycasts.
        public bool Press()
        {
            if (!isActiveAndEnabled || !interactable || CanvasGroup.Blocks(transform, true))
            {
                return false;
            }
            onClick.Invoke();
            return true;
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
    }
}
