// Stand-in for the Unity engine: renderers, mesh filters, lights, 3D text, terrain and quality settings.
// Plain: they keep what the code sets and draw nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal Material[] m_Materials = new Material[0];
        bool m_Instanced;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial
        {
            get { return m_Materials.FirstOrDefault(); }
            set { m_Materials = new[] { value }; m_Instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); m_Instanced = false; } }
        // As in Unity, reading material(s) gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_Instanced = true; }
        }
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { m_Materials = new[] { value }; m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        /// <summary>
        /// Hands back the shared mesh itself, making an empty one only when none is set; Unity's
        /// mesh getter gives the filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public sealed class SplatPrototype
    {
        public Texture2D texture { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; }
    }

    public sealed class TerrainData : Object
    {
        SplatPrototype[] m_Splats = new SplatPrototype[0];
        // Unity hands out copies; the code assigns the edited array back.
        public SplatPrototype[] splatPrototypes
        {
            get { return m_Splats.Select(s => new SplatPrototype { texture = s.texture, tileSize = s.tileSize, tileOffset = s.tileOffset }).ToArray(); }
            set { m_Splats = value.ToArray(); }
        }
        /// <summary>
        /// Empty in this stub; in Unity it reloads the terrain's prototypes.
        /// </summary>
        public void RefreshPrototypes() { }
    }

    public sealed class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Ignores the index in this stub, unlike Unity, which switches the quality level.
        /// </summary>
        public static void SetQualityLevel(int index) { }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}
