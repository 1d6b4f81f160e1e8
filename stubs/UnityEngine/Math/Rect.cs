// Stand-in for UnityEngine's Rect (Unity is not on this machine): an axis-aligned 2D rectangle.
namespace UnityEngine
{
    public struct Rect
    {
        float _x;
        float _y;
        float _width;
        float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float width { get { return _width; } }
        public float height { get { return _height; } set { _height = value; } }

        // Setting one edge keeps the opposite edge where it is.
        public float xMin { get { return _x; } set { float max = xMax; _x = value; _width = max - value; } }
        public float yMin { get { return _y; } set { float max = yMax; _y = value; _height = max - value; } }
        public float xMax { get { return _x + _width; } set { _width = value - _x; } }
        public float yMax { get { return _y + _height; } set { _height = value - _y; } }

        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }
    }
}
