// Stand-in for Unity: Rect, a 2D rectangle (viewport areas).
namespace UnityEngine
{
    /// <summary>
    /// An axis-aligned rectangle from its minimum corner and its size.
    /// </summary>
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            xMin = x;
            yMin = y;
            this.width = width;
            this.height = height;
        }

        public float xMin { get; }

        public float yMin { get; }

        public float width { get; }

        public float height { get; }
    }
}
