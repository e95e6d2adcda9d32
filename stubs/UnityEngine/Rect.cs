// Stand-in for Unity's Rect: a 2D rectangle given by position (x, y) and size (width, height).
namespace UnityEngine
{
    public struct Rect
    {
        float _x, _y, _width, _height;

        public Rect(float x, float y, float width, float height) { _x = x; _y = y; _width = width; _height = height; }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }

        public float xMin { get { return _x; } }
        public float xMax { get { return _x + _width; } }
        public float yMin { get { return _y; } }
        public float yMax { get { return _y + _height; } }

        public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } }

        // True when point lies inside (min edges included, max edges excluded).
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }
}
