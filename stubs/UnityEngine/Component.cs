// Stand-in for the Unity engine (no rendering): Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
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

        public void Invoke(string methodName, float time) => Runtime.timers.Add(new Runtime.Timer { owner = this, name = methodName, at = Time.time + time });
        public void CancelInvoke(string methodName) => Runtime.timers.RemoveAll(t => t.owner == this && t.name == methodName);
        public bool IsInvoking(string methodName) => Runtime.timers.Exists(t => t.owner == this && t.name == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
