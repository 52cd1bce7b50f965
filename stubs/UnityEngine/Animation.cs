// Stand-in for the Unity engine (nothing is posed): animator parameters and placeholder clips that send their events, animation clips and their states.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length;
        [SerializeField] WrapMode m_WrapMode;

        public float length { get => m_Length; set => m_Length = value; }
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip) { this.clip = clip; wrapMode = clip.wrapMode; }

        public AnimationClip clip { get; }
        public float length => clip.length;
        public float time { get; set; }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        [NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] AnimationState playing;

        public AnimationClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying => playing != null;

        // A state for the default clip under its own name.
        public AnimationState this[string name]
        {
            get
            {
                if (states.TryGetValue(name, out AnimationState s)) return s;
                AnimationClip c = m_Clip != null && m_Clip.name == name ? m_Clip : null;
                if (c == null) return null;
                return states[name] = new AnimationState(c);
            }
        }

        // Plays from the start unless that state is already playing.
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) return false;
            if (playing != s) s.time = 0f;
            playing = s;
            return true;
        }

        void Update()
        {
            if (playing == null) return;
            playing.time += Time.deltaTime;
            Sample();
        }

        // Applies the playing state at its time: a clip that does not loop or clamp ends past its length.
        public void Sample()
        {
            if (playing != null && playing.time >= playing.length && (playing.wrapMode == WrapMode.Once || playing.wrapMode == WrapMode.Default))
                playing = null;
        }
    }

    // A placeholder clip of an Animator's state (no pose): it plays each time its parameter goes from
    // unset (false or 0) to set, while the integer parameter that condition names (if any) holds
    // conditionValue, and at its end sends its event to the GameObject's scripts.
    [Serializable]
    public class AnimatorClip
    {
        public string parameter, condition, eventName;
        public int conditionValue;
        public float length;
    }

    public class Animator : Behaviour
    {
        public AnimatorClip[] clips;
        [NonSerialized] Dictionary<string, object> values = new Dictionary<string, object>();
        [NonSerialized] List<(AnimatorClip clip, float end)> playing = new List<(AnimatorClip, float)>();

        T Get<T>(string name) => values.TryGetValue(name, out object v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => Set(name, value);
        public int GetInteger(string name) => Get<int>(name);

        bool IsSet(string name) => GetBool(name) || GetInteger(name) != 0;

        // A parameter set starts its states' clips on game time; one set back cancels them.
        void Set(string name, object value)
        {
            bool was = IsSet(name);
            values[name] = value;
            if (was == IsSet(name)) return;
            if (was) playing.RemoveAll(p => p.clip.parameter == name);
            else
                foreach (AnimatorClip c in clips)
                    if (c.parameter == name && (string.IsNullOrEmpty(c.condition) || GetInteger(c.condition) == c.conditionValue))
                        playing.Add((c, Time.time + c.length));
        }

        void Update()
        {
            foreach ((AnimatorClip clip, float end) p in playing.ToArray())
            {
                if (p.end > Time.time || !playing.Remove(p)) continue;
                foreach (Component c in gameObject.GetComponents<MonoBehaviour>()) Runtime.Send(c, p.clip.eventName);
            }
        }
    }
}
