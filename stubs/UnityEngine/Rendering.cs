// Stand-in for the Unity engine (no rendering): renderers, materials, sprites, cameras and particles hold values.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }

        public Material() { }
        public Material(Material source) { name = source.name; m_Color = source.m_Color; }
    }

    public sealed class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [NonSerialized] bool ownMaterial;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; ownMaterial = false; } }

        // The first read gives this renderer its own copy of the shared material, as the engine does.
        public Material material
        {
            get
            {
                if (!ownMaterial && m_Material != null) m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                ownMaterial = true;
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }

        internal virtual Mesh BoundsMesh
        {
            get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
        }

        public Bounds bounds
        {
            get
            {
                Mesh m = BoundsMesh;
                return m != null ? Physics.ToWorld(transform.localToWorldMatrix, m.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        internal override Mesh BoundsMesh => m_Mesh;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0, 0, 1) };

        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) => m_Positions = (Vector3[])positions.Clone();
    }

    public class Camera : Behaviour
    {
        [SerializeField] float m_NearClipPlane = 0.3f, m_FarClipPlane = 1000f, m_FieldOfView = 60f;

        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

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
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }
}
