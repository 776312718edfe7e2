// Stand-in for the absent DRARAVAN engine's LineF3D: a 3D line segment with points by distance and intersection tests.
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// A line segment from Start to End. Every distance it takes or gives (GetValue, the
    /// Intersects results and BSPTree.CollidesWith) is measured in world units along the segment
    /// from Start: 0 is Start and Length is End.
    /// </summary>
    public struct LineF3D
    {
        private readonly Vector3 _start;
        private readonly Vector3 _end;

        public LineF3D(Vector3 start, Vector3 end)
        {
            _start = start;
            _end = end;
        }

        /// <summary>Gets the first end point.</summary>
        public Vector3 Start
        {
            get { return _start; }
        }

        /// <summary>Gets the second end point.</summary>
        public Vector3 End
        {
            get { return _end; }
        }

        /// <summary>Gets the distance from Start to End.</summary>
        public float Length
        {
            get { return Vector3.Distance(_start, _end); }
        }

        /// <summary>
        /// Unit vector from Start towards End; zero for a segment of no length.
        /// </summary>
        private Vector3 Direction
        {
            get
            {
                Vector3 delta = _end - _start;
                float length = delta.Length();
                return length > 0 ? delta / length : Vector3.Zero;
            }
        }

        /// <summary>
        /// The point at the given distance from Start towards End.
        /// </summary>
        public Vector3 GetValue(float distance)
        {
            return _start + Direction * distance;
        }

        /// <summary>
        /// The distance along the segment at which it crosses the plane, or null when it does not
        /// reach the plane (or runs parallel to it).
        /// </summary>
        public float? Intersects(Plane plane)
        {
            float length = Length;
            if (length == 0)
            {
                return null;
            }

            float denominator = Vector3.Dot(plane.Normal, Direction);
            if (Math.Abs(denominator) < 1e-6f)
            {
                return null;
            }

            float distance = -plane.DotCoordinate(_start) / denominator;
            if (distance < 0 || distance > length)
            {
                return null;
            }
            return distance;
        }

        /// <summary>
        /// True when some point of the segment lies in the sphere.
        /// </summary>
        public bool Intersects(BoundingSphere sphere)
        {
            return Vector3.DistanceSquared(ClosestPoint(sphere.Center), sphere.Center) <= sphere.Radius * sphere.Radius;
        }

        /// <summary>
        /// Crosses the segment with the capsule's surface. Returns how many crossings lie on the
        /// segment (0, 1 or 2); first holds the nearer one's distance and second the farther one's,
        /// each null when there is no such crossing. A segment starting inside the capsule has only
        /// its way out, given in first.
        /// </summary>
        public int Intersects(Capsule capsule, out float? first, out float? second)
        {
            first = null;
            second = null;

            float length = Length;
            if (length == 0)
            {
                return 0;
            }
            Vector3 direction = Direction;

            // The capsule is convex, so the whole line meets it in one span: the union of the
            // spans through its two end spheres and its cylinder.
            float enter = float.PositiveInfinity;
            float leave = float.NegativeInfinity;
            float t0, t1;
            if (SphereSpan(capsule.Segment.Start, capsule.Radius, direction, out t0, out t1))
            {
                enter = Math.Min(enter, t0);
                leave = Math.Max(leave, t1);
            }
            if (SphereSpan(capsule.Segment.End, capsule.Radius, direction, out t0, out t1))
            {
                enter = Math.Min(enter, t0);
                leave = Math.Max(leave, t1);
            }
            if (CylinderSpan(capsule.Segment.Start, capsule.Segment.End, capsule.Radius, direction, out t0, out t1))
            {
                enter = Math.Min(enter, t0);
                leave = Math.Max(leave, t1);
            }
            if (enter > leave)
            {
                return 0;
            }

            int count = 0;
            if (enter >= 0 && enter <= length)
            {
                first = enter;
                count++;
            }
            if (leave >= 0 && leave <= length && leave > enter)
            {
                if (count == 0)
                {
                    first = leave;
                }
                else
                {
                    second = leave;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// The point of the segment nearest to the given point.
        /// </summary>
        internal Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 delta = _end - _start;
            float lengthSquared = delta.LengthSquared();
            if (lengthSquared == 0)
            {
                return _start;
            }
            float amount = MathHelper.Clamp(Vector3.Dot(point - _start, delta) / lengthSquared, 0, 1);
            return _start + delta * amount;
        }

        /// <summary>
        /// The span of distances along the infinite line through Start (unit direction) that lies
        /// in the sphere.
        /// </summary>
        private bool SphereSpan(Vector3 center, float radius, Vector3 direction, out float t0, out float t1)
        {
            Vector3 offset = _start - center;
            float b = Vector3.Dot(offset, direction);
            float c = offset.LengthSquared() - radius * radius;
            float discriminant = b * b - c;
            if (discriminant < 0)
            {
                t0 = t1 = 0;
                return false;
            }
            float root = (float)Math.Sqrt(discriminant);
            t0 = -b - root;
            t1 = -b + root;
            return true;
        }

        /// <summary>
        /// The span of distances along the infinite line through Start (unit direction) that lies
        /// in the cylinder of the given radius around the segment a-b (between its end caps).
        /// </summary>
        private bool CylinderSpan(Vector3 a, Vector3 b, float radius, Vector3 direction, out float t0, out float t1)
        {
            t0 = t1 = 0;
            Vector3 axis = b - a;
            float axisLength = axis.Length();
            if (axisLength == 0)
            {
                return false;
            }
            axis /= axisLength;

            Vector3 offset = _start - a;
            float offsetAlong = Vector3.Dot(offset, axis);
            float directionAlong = Vector3.Dot(direction, axis);

            // Distance from the axis: |offsetAcross + t * directionAcross| <= radius.
            Vector3 offsetAcross = offset - axis * offsetAlong;
            Vector3 directionAcross = direction - axis * directionAlong;
            float qa = directionAcross.LengthSquared();
            float qb = Vector3.Dot(offsetAcross, directionAcross);
            float qc = offsetAcross.LengthSquared() - radius * radius;
            float low, high;
            if (qa < 1e-8f)
            {
                // Parallel to the axis: inside along its whole length, or never.
                if (qc > 0)
                {
                    return false;
                }
                low = float.NegativeInfinity;
                high = float.PositiveInfinity;
            }
            else
            {
                float discriminant = qb * qb - qa * qc;
                if (discriminant < 0)
                {
                    return false;
                }
                float root = (float)Math.Sqrt(discriminant);
                low = (-qb - root) / qa;
                high = (-qb + root) / qa;
            }

            // Between the end caps: 0 <= offsetAlong + t * directionAlong <= axisLength.
            if (Math.Abs(directionAlong) < 1e-8f)
            {
                if (offsetAlong < 0 || offsetAlong > axisLength)
                {
                    return false;
                }
            }
            else
            {
                float s0 = -offsetAlong / directionAlong;
                float s1 = (axisLength - offsetAlong) / directionAlong;
                low = Math.Max(low, Math.Min(s0, s1));
                high = Math.Min(high, Math.Max(s0, s1));
            }

            if (low > high)
            {
                return false;
            }
            t0 = low;
            t1 = high;
            return true;
        }
    }
}
