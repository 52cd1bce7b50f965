// Stand-in for the Unity engine: UnityEvent with runtime listeners, the event system and the pointer handlers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Runtime listeners are not serialized, so a copy made by Instantiate starts with none.
    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only runtime listeners exist here; Unity's UnityEvent also invokes persistent listeners
        /// set up in the Inspector.
        /// </summary>
        [NonSerialized] List<UnityAction> calls;

        List<UnityAction> Calls => calls ?? (calls = new List<UnityAction>());
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void Invoke() { foreach (UnityAction a in Calls.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> calls;

        List<UnityAction<T0>> Calls => calls ?? (calls = new List<UnityAction<T0>>());
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, unlike Unity, where BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current
        {
            get
            {
                foreach (EventSystem e in FindObjectsOfType<EventSystem>()) if (e.isActiveAndEnabled) return e;
                return null;
            }
        }

        public bool IsPointerOverGameObject() => EngineHost.PointerOverUI;
    }
}
