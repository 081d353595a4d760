// Stand-in for the Unity engine: Rect (x/y is the min corner; max edges are exclusive in Contains).
namespace UnityEngine
{
    public struct Rect
    {
        float m_XMin, m_YMin, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public Vector2 position { get { return new Vector2(m_XMin, m_YMin); } set { m_XMin = value.x; m_YMin = value.y; } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
        /// <summary>
        /// Edges are sorted here: x 2 with width -2 spans 0 to 2, so Contains finds x 1. Unity
        /// keeps xMin as x and xMax as x + width, and finds that point only with allowInverse.
        /// </summary>
        public float xMin => Mathf.Min(m_XMin, m_XMin + m_Width);
        public float yMin => Mathf.Min(m_YMin, m_YMin + m_Height);
        public float xMax => Mathf.Max(m_XMin, m_XMin + m_Width);
        public float yMax => Mathf.Max(m_YMin, m_YMin + m_Height);

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains((Vector2)point);
        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse) return Contains(point);
            bool xAxis = m_Width < 0f && point.x <= m_XMin && point.x > m_XMin + m_Width || m_Width >= 0f && point.x >= m_XMin && point.x < m_XMin + m_Width;
            bool yAxis = m_Height < 0f && point.y <= m_YMin && point.y > m_YMin + m_Height || m_Height >= 0f && point.y >= m_YMin && point.y < m_YMin + m_Height;
            return xAxis && yAxis;
        }
    }
}
