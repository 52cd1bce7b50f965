// Stand-in for the Unity engine (no sound): audio sources and the chorus filter hold values.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        // No sound: there is nothing to play.
        public void Play() { }
    }

    public class AudioChorusFilter : Behaviour
    {
        [SerializeField] float m_WetMix1 = 0.5f, m_WetMix2 = 0.5f, m_WetMix3 = 0.5f;

        public float wetMix1 { get => m_WetMix1; set => m_WetMix1 = value; }
        public float wetMix2 { get => m_WetMix2; set => m_WetMix2 = value; }
        public float wetMix3 { get => m_WetMix3; set => m_WetMix3 = value; }
    }
}
