// Stand-in for the absent DRARAVAN engine's Ellipsoid: an oriented ellipsoid used as a collision volume.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Collision
{
    /// <summary>
    /// An ellipsoid around a centre, with semi-axes of the given lengths along its own X, Y and Z,
    /// turned by an orientation (from its own axes to the world's).
    /// </summary>
    public struct Ellipsoid
    {
        private readonly Vector3 _center;
        private readonly Vector3 _radii;
        private readonly Quaternion _orientation;

        public Ellipsoid(Vector3 center, Vector3 radii, Quaternion orientation)
        {
            _center = center;
            _radii = radii;
            _orientation = orientation;
        }

        /// <summary>
        /// Maps a world point into the space where the ellipsoid is the unit sphere at the origin.
        /// </summary>
        internal Vector3 ToUnitSpace(Vector3 point)
        {
            return Vector3.Transform(point - _center, Quaternion.Inverse(_orientation)) / _radii;
        }

        /// <summary>
        /// Maps a surface normal of unit-sphere space back to a unit world-space normal.
        /// </summary>
        internal Vector3 NormalToWorld(Vector3 unitSpaceNormal)
        {
            return Vector3.Normalize(Vector3.Transform(unitSpaceNormal / _radii, _orientation));
        }
    }
}
