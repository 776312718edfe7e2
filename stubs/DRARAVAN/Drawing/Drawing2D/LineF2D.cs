// Stand-in for the absent DRARAVAN engine's LineF2D: a 2D line segment.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Drawing2D
{
    /// <summary>
    /// A line segment from Start to End in the plane. The game only takes one as a parameter and
    /// nothing here makes one, so only the default (both ends at the origin) exists.
    /// </summary>
    public struct LineF2D
    {
        /// <summary>Gets the first end point.</summary>
        public Vector2 Start { get; }

        /// <summary>Gets the second end point.</summary>
        public Vector2 End { get; }
    }
}
