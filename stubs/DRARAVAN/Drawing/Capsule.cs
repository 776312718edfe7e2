// Stand-in for the absent DRARAVAN engine's Capsule: the points within a radius of a line segment.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// Every point no farther than Radius from Segment.
    /// </summary>
    public struct Capsule
    {
        private readonly LineF3D _segment;
        private readonly float _radius;

        public Capsule(LineF3D segment, float radius)
        {
            _segment = segment;
            _radius = radius;
        }

        /// <summary>Gets the capsule's axis.</summary>
        public LineF3D Segment
        {
            get { return _segment; }
        }

        /// <summary>Gets the distance from the axis to the surface.</summary>
        public float Radius
        {
            get { return _radius; }
        }

        /// <summary>
        /// True when the point is inside the capsule or on its surface.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            return Vector3.DistanceSquared(_segment.ClosestPoint(point), point) <= _radius * _radius;
        }
    }
}
