// Stand-in for the Unity engine (no sound): audio sources, clips and the chorus filter hold values.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public float length { get => m_Length; set => m_Length = value; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_SpatialBlend;
        [SerializeField] bool m_Loop;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        // Playing from Play until Stop, or until a clip that does not loop has run its length (real time).
        public bool isPlaying => playing && m_Clip != null && (m_Loop || Time.realtimeSinceStartup - startTime < m_Clip.length);

        public void Play()
        {
            playing = m_Clip != null;
            startTime = Time.realtimeSinceStartup;
        }

        public void Stop() => playing = false;

        // As the engine does: a temporary "One shot audio" object plays the clip and is destroyed after it.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = clip;
            s.volume = volume;
            s.spatialBlend = 1f;
            s.Play();
            Destroy(go, clip != null ? clip.length : 0f);
        }
    }

    public class AudioChorusFilter : Behaviour
    {
        [SerializeField] float m_DryMix = 0.5f, m_WetMix1 = 0.5f, m_WetMix2 = 0.5f, m_WetMix3 = 0.5f;

        public float dryMix { get => m_DryMix; set => m_DryMix = value; }
        public float wetMix1 { get => m_WetMix1; set => m_WetMix1 = value; }
        public float wetMix2 { get => m_WetMix2; set => m_WetMix2 = value; }
        public float wetMix3 { get => m_WetMix3; set => m_WetMix3 = value; }
    }
}
