// Stand-in for the absent DRARAVAN engine's MathTools: rotation helpers (angle between rotations, shortest-arc rotation, world matrix from a direction).
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN
{
    /// <summary>
    /// Rotation and matrix helpers.
    /// </summary>
    public static class MathTools
    {
        /// <summary>The angle of the rotation that turns a into b (0 to 180 degrees).</summary>
        public static Angle AngleBetween(Quaternion a, Quaternion b)
        {
            float dot = Math.Abs(Quaternion.Dot(Quaternion.Normalize(a), Quaternion.Normalize(b)));
            return Angle.FromRadians(2.0f * (float)Math.Acos(Math.Min(dot, 1.0f)));
        }

        /// <summary>The shortest rotation that turns direction from into direction to.</summary>
        public static Quaternion RotationBetween(Vector3 from, Vector3 to)
        {
            if (from.LengthSquared() == 0 || to.LengthSquared() == 0)
            {
                return Quaternion.Identity;
            }
            from.Normalize();
            to.Normalize();
            float dot = Vector3.Dot(from, to);
            if (dot > 0.999999f)
            {
                return Quaternion.Identity;
            }
            if (dot < -0.999999f)
            {
                // Opposite directions: half a turn about any axis at right angles to them.
                Vector3 axis = Vector3.Cross(Vector3.UnitX, from);
                if (axis.LengthSquared() < 1e-6f)
                {
                    axis = Vector3.Cross(Vector3.UnitY, from);
                }
                axis.Normalize();
                return Quaternion.CreateFromAxisAngle(axis, MathHelper.Pi);
            }
            Vector3 turnAxis = Vector3.Cross(from, to);
            turnAxis.Normalize();
            return Quaternion.CreateFromAxisAngle(turnAxis, (float)Math.Acos(dot));
        }

        /// <summary>A world matrix at position whose forward axis points along forward, kept upright.</summary>
        public static Matrix CreateWorld(Vector3 position, Vector3 forward)
        {
            Vector3 direction = Vector3.Normalize(forward);
            Vector3 up = Math.Abs(Vector3.Dot(direction, Vector3.Up)) > 0.999f ? Vector3.Backward : Vector3.Up;
            return Matrix.CreateWorld(position, direction, up);
        }
    }
}
