// Stand-in for the absent DRARAVAN engine's CollisionMap: static collision geometry that reports where an ellipsoid overlaps it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Collision
{
    /// <summary>
    /// Static geometry that an ellipsoid can be tested against.
    /// </summary>
    public abstract class CollisionMap
    {
        /// <summary>
        /// One overlap between an ellipsoid and the geometry.
        /// </summary>
        public struct ContactPoint
        {
            private readonly Vector3 _penetrationDirection;

            internal ContactPoint(Vector3 penetrationDirection)
            {
                _penetrationDirection = penetrationDirection;
            }

            /// <summary>
            /// Unit vector along which the ellipsoid must move to leave the geometry: the
            /// ellipsoid's inward surface normal at its deepest point, which is the triangle's
            /// normal (on the ellipsoid's side) for a face contact.
            /// </summary>
            public Vector3 PenetrationDirection
            {
                get { return _penetrationDirection; }
            }
        }

        /// <summary>
        /// Clears the list, then fills it with the ellipsoid's contacts.
        /// </summary>
        public void FindCollisions(Ellipsoid ellipsoid, List<ContactPoint> contacts)
        {
            contacts.Clear();
            AppendCollisions(ellipsoid, contacts);
        }

        /// <summary>
        /// Adds the ellipsoid's contacts to the list, keeping what it holds.
        /// </summary>
        public abstract void AppendCollisions(Ellipsoid ellipsoid, List<ContactPoint> contacts);
    }
}
