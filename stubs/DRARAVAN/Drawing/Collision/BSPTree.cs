// Stand-in for the absent DRARAVAN engine's BSPTree (content type): level collision triangles answering line, ray and ellipsoid queries.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Collision
{
    /// <summary>
    /// Collision geometry made of triangles. Every triangle is tested on each query (a plain list
    /// instead of a space partition); triangles block from both sides.
    /// </summary>
    public class BSPTree : CollisionMap
    {
        private readonly Triangle3D[] _triangles;

        public BSPTree(IList<Triangle3D> triangles)
        {
            _triangles = new Triangle3D[triangles.Count];
            triangles.CopyTo(_triangles, 0);
        }

        /// <summary>
        /// The distance from line.Start to the nearest triangle the segment hits, or null.
        /// </summary>
        public float? CollidesWith(LineF3D line)
        {
            Triangle3D triangle;
            return CollidesWith(line, out triangle);
        }

        /// <summary>
        /// The distance from line.Start to the nearest triangle the segment hits, or null; the
        /// triangle hit is returned too. Pass the distance to line.GetValue for the hit point.
        /// </summary>
        public float? CollidesWith(LineF3D line, out Triangle3D triangle)
        {
            float? fraction = Nearest(line.Start, line.End - line.Start, 1, out triangle);
            if (!fraction.HasValue)
            {
                return null;
            }
            return fraction.Value * line.Length;
        }

        /// <summary>
        /// The nearest hit along the ray, in units of ray.Direction (the distance when it is a
        /// unit vector: the hit point is Position + Direction * result), or null; the triangle hit
        /// is returned too.
        /// </summary>
        public float? CollidesWith(Ray ray, out Triangle3D triangle)
        {
            return Nearest(ray.Position, ray.Direction, float.MaxValue, out triangle);
        }

        /// <summary>
        /// Adds a contact for every triangle the ellipsoid overlaps.
        /// </summary>
        public override void AppendCollisions(Ellipsoid ellipsoid, List<ContactPoint> contacts)
        {
            for (int i = 0; i < _triangles.Length; i++)
            {
                // In unit-sphere space the ellipsoid overlaps the triangle when the triangle's
                // nearest point to the origin lies inside the unit sphere.
                Vector3 a = ellipsoid.ToUnitSpace(_triangles[i].A);
                Vector3 b = ellipsoid.ToUnitSpace(_triangles[i].B);
                Vector3 c = ellipsoid.ToUnitSpace(_triangles[i].C);
                Vector3 nearest = Triangle3D.ClosestPoint(Vector3.Zero, a, b, c);
                float distanceSquared = nearest.LengthSquared();
                if (distanceSquared >= 1)
                {
                    continue;
                }

                Vector3 push;
                if (distanceSquared > 1e-12f)
                {
                    push = -nearest;
                }
                else
                {
                    // The centre lies on the triangle: push along its normal.
                    push = Vector3.Cross(b - a, c - a);
                    if (push.LengthSquared() == 0)
                    {
                        continue;
                    }
                }
                contacts.Add(new ContactPoint(ellipsoid.NormalToWorld(push)));
            }
        }

        /// <summary>
        /// Nearest triangle hit along origin + direction * t with 0 &lt;= t &lt;= maxT
        /// (Moller-Trumbore, both faces).
        /// </summary>
        private float? Nearest(Vector3 origin, Vector3 direction, float maxT, out Triangle3D hit)
        {
            float? best = null;
            hit = default(Triangle3D);
            for (int i = 0; i < _triangles.Length; i++)
            {
                Vector3 a = _triangles[i].A;
                Vector3 edge1 = _triangles[i].B - a;
                Vector3 edge2 = _triangles[i].C - a;
                Vector3 p = Vector3.Cross(direction, edge2);
                float determinant = Vector3.Dot(edge1, p);
                if (determinant > -1e-10f && determinant < 1e-10f)
                {
                    continue;
                }
                float inverse = 1 / determinant;

                Vector3 s = origin - a;
                float u = Vector3.Dot(s, p) * inverse;
                if (u < 0 || u > 1)
                {
                    continue;
                }
                Vector3 q = Vector3.Cross(s, edge1);
                float v = Vector3.Dot(direction, q) * inverse;
                if (v < 0 || u + v > 1)
                {
                    continue;
                }
                float t = Vector3.Dot(edge2, q) * inverse;
                if (t < 0 || t > maxT)
                {
                    continue;
                }
                if (!best.HasValue || t < best.Value)
                {
                    best = t;
                    hit = _triangles[i];
                }
            }
            return best;
        }
    }
}
