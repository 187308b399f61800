// Part of the stand-in for the Unity engine: the UI event system and the host's UI input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();
        private GameObject m_selected;

        public static EventSystem current
        {
            get
            {
                s_systems.RemoveAll(x => x == null);
                return s_systems.Count > 0 ? s_systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_selected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_selected = selected;
        }

        protected override void OnEnable()
        {
            s_systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_systems.Remove(this);
        }

        public bool IsPointerOverGameObject()
        {
            return UIInput.IsPointerOverUI;
        }

        // Every active raycast target whose rect holds the point and whose raycast filters (on it and its parents) let it through,
        // the top one first: by the canvas's sorting layer and order (Sorting), then later in the hierarchy over earlier.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var order = new Dictionary<Transform, int>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (go.transform.parent == null)
                {
                    DrawOrder(go.transform, order);
                }
            }
            var found = new List<UI.Graphic>();
            foreach (var graphic in FindObjectsOfType<UI.Graphic>())
            {
                var rt = graphic.transform as RectTransform;
                if (!graphic.raycastTarget || !graphic.IsActive() || rt == null
                    || !RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, null))
                {
                    continue;
                }
                bool valid = true;
                for (Transform t = rt; t != null && valid; t = t.parent)
                {
                    foreach (var component in t.GetComponents<Component>())
                    {
                        var filter = component as ICanvasRaycastFilter;
                        var behaviour = component as Behaviour;
                        valid &= filter == null || (behaviour != null && !behaviour.enabled) || filter.IsRaycastLocationValid(eventData.position, null);
                    }
                }
                if (valid)
                {
                    found.Add(graphic);
                }
            }
            var sorting = found.ToDictionary(graphic => graphic, Sorting);
            found.Sort((a, b) => sorting[b].CompareTo(sorting[a]) * 2 + order[b.transform].CompareTo(order[a.transform]));
            found.ForEach(graphic => raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject }));
        }

        private static void DrawOrder(Transform t, Dictionary<Transform, int> order)
        {
            order[t] = order.Count;
            foreach (Transform child in t)
            {
                DrawOrder(child, order);
            }
        }

        // A canvas off the "Default" sorting layer draws above those on it; within a layer, the higher sorting order draws above.
        private static (bool, int) Sorting(UI.Graphic graphic)
        {
            var canvas = graphic.GetComponentInParent<Canvas>();
            return canvas == null ? (false, 0) : (canvas.sortingLayerName != "Default", canvas.sortingOrder);
        }
    }

    // Host-facing: a UI click or long press on an object, as the pointer would give it through the event system.
    public static class UIInput
    {
        private static int s_overFrom = -1;
        private static int s_overUntil = -1;

        internal static bool IsPointerOverUI
        {
            get { return Time.frameCount >= s_overFrom && Time.frameCount <= s_overUntil; }
        }

        public static void Click(GameObject go)
        {
            var data = Press(go);
            if (data != null)
            {
                Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            }
        }

        public static void Hold(GameObject go)
        {
            var data = Press(go);
            if (data != null)
            {
                s_overUntil = int.MaxValue;
                Engine.Run(1.5f);
                MarkOver();
                Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            }
        }

        // Pointer down on the object; null when there is no enabled event system, the object is hidden, or the event
        // system's raycast at its position hits first something under another root that is not inside the object (that
        // takes the click). Within one root the host's layouts do not place every object, so overlaps there are not covers.
        private static PointerEventData Press(GameObject go)
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null || go == null || !go.activeInHierarchy)
            {
                return null;
            }
            var data = new PointerEventData(eventSystem);
            data.position = go.transform.position;
            var hits = new List<RaycastResult>();
            eventSystem.RaycastAll(data, hits);
            if (hits.Count > 0 && !hits[0].gameObject.transform.IsChildOf(go.transform) && hits[0].gameObject.transform.root != go.transform.root)
            {
                string path = hits[0].gameObject.name;
                for (Transform t = hits[0].gameObject.transform.parent; t != null; t = t.parent)
                {
                    path = t.name + "/" + path;
                }
                Console.WriteLine("The click on " + go.name + " is taken by " + path);
                return null;
            }
            MarkOver();
            var selectable = go.GetComponentInParent<UI.Selectable>();
            eventSystem.SetSelectedGameObject(selectable != null && selectable.IsActive() && selectable.IsInteractable() ? selectable.gameObject : null);
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            return data;
        }

        private static void MarkOver()
        {
            s_overFrom = Time.frameCount;
            s_overUntil = Time.frameCount + 1;
        }

        // The event goes to the enabled handlers on the nearest object, from this one up through its parents, that has any.
        private static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (var component in t.GetComponents<Component>())
                {
                    var behaviour = component as Behaviour;
                    if (component is T && (behaviour == null || (behaviour.enabled && behaviour.gameObject.activeInHierarchy)))
                    {
                        handlers.Add(component as T);
                    }
                }
                if (handlers.Count > 0)
                {
                    // As Unity's event system does, a handler's exception is logged and the others still run.
                    foreach (var handler in handlers)
                    {
                        try
                        {
                            call(handler);
                        }
                        catch (System.Reflection.TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                    return;
                }
            }
        }
    }
}
