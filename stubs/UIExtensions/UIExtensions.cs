// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): UIPolygon and UILineRenderer keep
// the vertex distances and points the code sets; no mesh is built or drawn.
namespace UnityEngine.UI.Extensions
{
    public class UIPrimitiveBase : MaskableGraphic { }

    public class UIPolygon : UIPrimitiveBase
    {
        [Range(0f, 1f)] public float[] VerticesDistances = new float[3];
    }

    public class UILineRenderer : UIPrimitiveBase
    {
        [SerializeField] Vector2[] m_points;
        public Vector2[] Points
        {
            get { return m_points; }
            set { if (m_points == value) return; m_points = value; SetAllDirty(); }
        }
    }
}
