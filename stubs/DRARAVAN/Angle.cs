// Stand-in for the absent DRARAVAN engine's Angle: an angle kept in radians, with degree conversion and arithmetic.
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN
{
    /// <summary>
    /// An angle, stored in radians. No wrapping is applied: sums and differences keep their full value.
    /// </summary>
    public struct Angle
    {
        private readonly float _radians;

        private Angle(float radians)
        {
            _radians = radians;
        }

        /// <summary>The angle of zero radians.</summary>
        public static readonly Angle Zero = new Angle(0);

        /// <summary>Gets the angle in radians.</summary>
        public float Radians
        {
            get { return _radians; }
        }

        /// <summary>Gets the angle in degrees.</summary>
        public float Degrees
        {
            get { return MathHelper.ToDegrees(_radians); }
        }

        /// <summary>Makes an angle from degrees.</summary>
        public static Angle FromDegrees(double degrees)
        {
            return new Angle((float)(degrees * Math.PI / 180.0));
        }

        /// <summary>Makes an angle from radians (for the engine's own math).</summary>
        internal static Angle FromRadians(float radians)
        {
            return new Angle(radians);
        }

        /// <summary>The angle of the point (x, y) from the X axis, as Math.Atan2(y, x): -180 to 180 degrees.</summary>
        public static Angle ATan2(float y, float x)
        {
            return new Angle((float)Math.Atan2(y, x));
        }

        /// <summary>Linear interpolation from a (amount 0) to b (amount 1).</summary>
        public static Angle Lerp(Angle a, Angle b, float amount)
        {
            return new Angle(MathHelper.Lerp(a._radians, b._radians, amount));
        }

        public static Angle operator +(Angle a, Angle b)
        {
            return new Angle(a._radians + b._radians);
        }

        public static Angle operator -(Angle a, Angle b)
        {
            return new Angle(a._radians - b._radians);
        }

        public static Angle operator -(Angle a)
        {
            return new Angle(-a._radians);
        }

        public static Angle operator *(Angle a, float scale)
        {
            return new Angle(a._radians * scale);
        }

        public static Angle operator *(float scale, Angle a)
        {
            return new Angle(a._radians * scale);
        }

        public static Angle operator /(Angle a, float divisor)
        {
            return new Angle(a._radians / divisor);
        }

        /// <summary>The ratio of two angles.</summary>
        public static float operator /(Angle a, Angle b)
        {
            return a._radians / b._radians;
        }

        public static bool operator <(Angle a, Angle b)
        {
            return a._radians < b._radians;
        }

        public static bool operator >(Angle a, Angle b)
        {
            return a._radians > b._radians;
        }

        public override string ToString()
        {
            return Degrees + " deg";
        }
    }
}
