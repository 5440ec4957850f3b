// Stand-in for UnityEngine's Rect (plain engine stand-in: real math, no engine).
using System;

namespace UnityEngine
{
    /// <summary>A 2D rectangle from (x, y) with a width and a height.</summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) { x = position.x; y = position.y; width = size.x; height = size.y; }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { width = value.x; height = value.y; }
        }

        /// <summary>Setting a side moves only that side; the opposite side stays.</summary>
        public float xMin
        {
            // With a negative width this gives x + width, and the setter below keeps the larger
            // edge fixed; Unity's Rect.xMin returns x itself whatever the sign of width, and its
            // setter keeps x + width fixed. yMin and yMax below differ from Unity in the same way
            // for a negative height.
            get { return Mathf.Min(x, x + width); }
            set { float oldMax = xMax; x = value; width = oldMax - x; }
        }

        public float yMin
        {
            get { return Mathf.Min(y, y + height); }
            set { float oldMax = yMax; y = value; height = oldMax - y; }
        }

        public float xMax
        {
            // Gives the larger of x and x + width, so a negative width yields x here, while
            // Unity's Rect.xMax always returns x + width.
            get { return Mathf.Max(x, x + width); }
            set { width = value - x; }
        }

        public float yMax
        {
            get { return Mathf.Max(y, y + height); }
            set { height = value - y; }
        }

        public static bool operator ==(Rect lhs, Rect rhs) { return lhs.Equals(rhs); }
        public static bool operator !=(Rect lhs, Rect rhs) { return !lhs.Equals(rhs); }

        public bool Equals(Rect other) { return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height); }
        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

        public override string ToString()
        {
            return "(x:" + MathFormat.F(x, "F2") + ", y:" + MathFormat.F(y, "F2") + ", width:" + MathFormat.F(width, "F2") + ", height:" + MathFormat.F(height, "F2") + ")";
        }
    }
}
