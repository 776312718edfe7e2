// Stand-in for the absent DRARAVAN engine's Triangle3D: a triangle of collision geometry.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A triangle with corners A, B and C. Its front face is the one from which A, B, C run
    /// counter-clockwise (XNA's Plane(a, b, c) winding).
    /// </summary>
    public struct Triangle3D
    {
        private readonly Vector3 _a;
        private readonly Vector3 _b;
        private readonly Vector3 _c;

        public Triangle3D(Vector3 a, Vector3 b, Vector3 c)
        {
            _a = a;
            _b = b;
            _c = c;
        }

        /// <summary>Gets the first corner.</summary>
        public Vector3 A
        {
            get { return _a; }
        }

        /// <summary>Gets the second corner.</summary>
        public Vector3 B
        {
            get { return _b; }
        }

        /// <summary>Gets the third corner.</summary>
        public Vector3 C
        {
            get { return _c; }
        }

        /// <summary>
        /// The plane the triangle lies in, with a unit normal facing its front.
        /// </summary>
        public Plane GetPlane()
        {
            return new Plane(_a, _b, _c);
        }

        /// <summary>
        /// The point of the triangle a-b-c nearest to p (inside or on its edges and corners).
        /// </summary>
        internal static Vector3 ClosestPoint(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            // Finds which feature (corner, edge or face) of the triangle p projects onto, from
            // the barycentric signs.
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;
            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0 && d2 <= 0)
            {
                return a;
            }

            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0 && d4 <= d3)
            {
                return b;
            }

            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0)
            {
                return a + ab * (d1 / (d1 - d3));
            }

            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0 && d5 <= d6)
            {
                return c;
            }

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0)
            {
                return a + ac * (d2 / (d2 - d6));
            }

            float va = d3 * d6 - d5 * d4;
            if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
            {
                return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            }

            float denominator = 1 / (va + vb + vc);
            return a + ab * (vb * denominator) + ac * (vc * denominator);
        }
    }
}
