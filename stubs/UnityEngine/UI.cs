// Stand-in for the game engine's UI: graphics, images, buttons and their navigation, scroll views,
// grids, the event system with its selection and pointer raycast, and events with listeners.
// Written from what the game's scripts call; the engine itself is not on this machine.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
            public string argument;
        }

        /// <summary>Calls wired in the editor: a target object and a method name, saved with the scene.</summary>
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();

        readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void AddPersistentListener(Object target, string methodName, string argument = null)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null) continue;
                // Only public instance methods are found, by name, and the string argument is
                // converted to the first parameter's type; Unity stores typed arguments and picks
                // the method by its parameter types.
                var m = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public);
                if (m == null) continue;
                var p = m.GetParameters();
                object[] args = p.Length == 0 ? null : new[] { Convert.ChangeType(call.argument, p[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) };
                m.Invoke(call.target, args);
            }
            foreach (var l in _listeners.ToArray()) l();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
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
    }

    public interface IEventSystemHandler
    {
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISubmitHandler> submitHandler
        {
            get { return (handler, data) => handler.OnSubmit(data); }
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (var handler in target.GetComponents<T>())
            {
                functor(handler, eventData);
                any = true;
            }
            return any;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        GameObject _selected;
        UnityEngine.UI.Button _pressed;

        public GameObject currentSelectedGameObject { get { return _selected; } }

        /// <summary>A press and release over the same button clicks it.</summary>
        void Update()
        {
            if (Input.GetMouseButtonDown(0)) _pressed = ButtonUnderPointer();
            if (Input.GetMouseButtonUp(0))
            {
                var button = ButtonUnderPointer();
                if (button != null && button == _pressed) button.Press();
                _pressed = null;
            }
        }

        UnityEngine.UI.Button ButtonUnderPointer()
        {
            var hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            return hits.Count == 0 ? null : hits[hits.Count - 1].gameObject.GetComponentInParent<UnityEngine.UI.Button>();
        }

        void OnEnable() { current = this; }

        void OnDisable()
        {
            if (current == this) current = null;
        }

        public void SetSelectedGameObject(GameObject selected) { _selected = selected; }

        /// <summary>The active graphics that take taps and whose screen rectangle holds the pointer.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Hits come in the order of Engine.SceneObjects and are not sorted by depth as in
            // Unity, which puts the topmost hit first; ButtonUnderPointer takes the last hit as
            // the one on top.
            foreach (var go in Engine.SceneObjects)
            {
                if (!go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                if (rt.screenRect.width <= 0 || rt.screenRect.height <= 0) continue;
                var g = go.GetComponent<UnityEngine.UI.Graphic>();
                if (g == null || !g.raycastTarget || !g.enabled) continue;
                if (rt.screenRect.Contains(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = go });
            }
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1f;
    }

    [Serializable]
    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
        public Navigation navigation;

        /// <summary>
        /// Each Find method returns only the neighbour set in navigation, possibly null; Unity does
        /// this only in explicit mode and otherwise searches for the nearest selectable.
        /// </summary>
        public Selectable FindSelectableOnUp() { return navigation.selectOnUp; }
        public Selectable FindSelectableOnDown() { return navigation.selectOnDown; }
        public Selectable FindSelectableOnLeft() { return navigation.selectOnLeft; }
        public Selectable FindSelectableOnRight() { return navigation.selectOnRight; }

        /// <summary>Interactable itself and not inside a canvas group that is switched off.</summary>
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystems.EventSystem.current != null) EventSystems.EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, EventSystems.ISubmitHandler
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();

        /// <summary>A press does what the button is wired to, if it is active and interactable.</summary>
        public bool Press()
        {
            if (!isActiveAndEnabled || !IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }

        public void OnSubmit(EventSystems.BaseEventData eventData) { Press(); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        /// <summary>
        /// This is a plain field here, so setting it moves no content, whereas in Unity setting it
        /// scrolls the content to that position, 1 being the top.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : EventSystems.UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
    }
}
