// Stand-in for the absent DRARAVAN engine's Ellipsoid: an oriented ellipsoid used as a collision volume.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Collision
{
    /// <summary>
    /// An ellipsoid around Center with the semi-axes Radii, turned by Orientation.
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

        /// <summary>Gets the centre.</summary>
        public Vector3 Center
        {
            get { return _center; }
        }

        /// <summary>Gets the semi-axis lengths along the ellipsoid's own X, Y and Z.</summary>
        public Vector3 Radii
        {
            get { return _radii; }
        }

        /// <summary>Gets the rotation from the ellipsoid's own axes to the world's.</summary>
        public Quaternion Orientation
        {
            get { return _orientation; }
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
