// Stand-in for the Unity engine (no rendering): renderers, materials, sprites, cameras and particles hold values.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public sealed class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        [SerializeField] Material m_Material;

        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                return m != null ? Physics.ToWorld(transform.localToWorldMatrix, m.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;

        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }

        // No rendering: there is no line to draw.
        public void SetPositions(Vector3[] positions) { }
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_NearClipPlane = 0.3f;

        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;

        public bool isPlaying => playing;
        /// <summary>
        /// isPlaying stays true until Stop, because nothing runs out here, while in Unity a system
        /// that does not loop stops playing once its particles are done.
        /// </summary>
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}
