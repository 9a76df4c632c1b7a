// Stand-ins for UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems: the widgets keep their
// values; clicks and pointer events are raised by the host's commands.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// A call stored with the object, as the inspector stores a button's target: a method of an object
    /// with its argument. Instantiate points it at the clone's own object.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    /// <summary>Listeners added at run time are not copied by Instantiate, as in Unity; stored calls are.</summary>
    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public void AddListener(UnityAction call) => m_Calls.Add(call);
        /// <summary>The scene's wiring: what the inspector would store for this event.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray())
                if (call.target) Engine.FindMethod(call.target.GetType(), call.methodName, call.argument).Invoke(call.target, call.argument == null ? null : new[] { call.argument });
            foreach (var call in m_Calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        float sliderValue;
        public float value
        {
            get => sliderValue;
            set { float v = Mathf.Clamp(value, minValue, maxValue); if (v == sliderValue) return; sliderValue = v; }
        }
    }

    /// <summary>
    /// Moves its content with a finger's drag, along the axes it scrolls, unrestricted; the drag is read
    /// from the host's pointer while the scroll view is active.
    /// </summary>
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        Vector2 m_Last;

        void Update()
        {
            Vector2 now = Input.mousePosition;
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && content != null)
                content.anchoredPosition += new Vector2(horizontal ? now.x - m_Last.x : 0, vertical ? now.y - m_Last.y : 0);
            m_Last = now;
        }
    }

    public class Mask : UIBehaviour { }
    public class Shadow : UIBehaviour { }
    public class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { }
}
