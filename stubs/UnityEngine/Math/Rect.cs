// Stand-in for UnityEngine.Rect (not Unity's code): written from the project's calls.
// x/y is the top-left corner in GUI space; the min/max setters keep the opposite edge.
using System.Globalization;

namespace UnityEngine
{
    public struct Rect
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float left, float top, float width, float height)
        {
            m_x = left;
            m_y = top;
            m_width = width;
            m_height = height;
        }

        public float x { get { return m_x; } set { m_x = value; } }
        public float y { get { return m_y; } set { m_y = value; } }
        public float width { get { return m_width; } set { m_width = value; } }
        public float height { get { return m_height; } set { m_height = value; } }

        public float xMin
        {
            get { return m_x; }
            set { m_width += m_x - value; m_x = value; }
        }

        public float yMin
        {
            get { return m_y; }
            set { m_height += m_y - value; m_y = value; }
        }

        public float xMax
        {
            get { return m_x + m_width; }
            set { m_width = value - m_x; }
        }

        public float yMax
        {
            get { return m_y + m_height; }
            set { m_height = value - m_y; }
        }

        /// <summary>Min edges inside, max edges outside.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
        }
    }
}
