// Stand-in for the absent DRARAVAN engine's EulerAngle: the yaw (heading) taken out of a rotation.
using Microsoft.Xna.Framework;

namespace DRARAVAN
{
    /// <summary>
    /// Euler angles of a rotation in XNA's yaw-pitch-roll order (roll about Z, then pitch about X, then yaw about Y).
    /// </summary>
    public struct EulerAngle
    {
        private readonly Angle _yaw;

        /// <summary>Takes the angles out of a rotation.</summary>
        public EulerAngle(Quaternion rotation)
        {
            // Roll leaves the forward axis alone and pitch only tilts it, so the heading of the
            // rotated forward axis is the yaw: 0 looking down -Z, positive turning toward -X.
            Vector3 forward = Vector3.Transform(Vector3.Forward, rotation);
            _yaw = Angle.ATan2(-forward.X, -forward.Z);
        }

        /// <summary>Gets the rotation about the up (Y) axis.</summary>
        public Angle Yaw
        {
            get { return _yaw; }
        }
    }
}
