// Stand-in for the Unity engine (no rendering): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool awoken, live, started;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; Runtime.Refresh(this); }
        }
        public bool isActiveAndEnabled => m_Enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Runtime.Method(GetType(), methodName);
            return m != null && Runtime.Call(this, m, value) is IEnumerator e ? Runtime.Start(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) => Runtime.StopWhere(c => c.owner == this && c.name == methodName);
        public void StopCoroutine(IEnumerator routine) => Runtime.StopWhere(c => c.owner == this && c.root == routine);
        public void StopCoroutine(Coroutine routine) => Runtime.StopWhere(c => c == routine && c.owner == this);
        public void StopAllCoroutines() => Runtime.StopWhere(c => c.owner == this);

        public void Invoke(string methodName, float time) => Runtime.timers.Add(new Runtime.Timer { owner = this, name = methodName, at = Time.time + time });
        public void CancelInvoke() => Runtime.timers.RemoveAll(t => t.owner == this);
        public void CancelInvoke(string methodName) => Runtime.timers.RemoveAll(t => t.owner == this && t.name == methodName);
        public bool IsInvoking() => Runtime.timers.Exists(t => t.owner == this);
        public bool IsInvoking(string methodName) => Runtime.timers.Exists(t => t.owner == this && t.name == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
