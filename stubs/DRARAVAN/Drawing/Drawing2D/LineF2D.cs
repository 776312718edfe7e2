// Stand-in for the absent DRARAVAN engine's LineF2D: a 2D line segment.
using Microsoft.Xna.Framework;

namespace DRARAVAN.Drawing.Drawing2D
{
    /// <summary>
    /// A line segment from Start to End in the plane.
    /// </summary>
    public struct LineF2D
    {
        private readonly Vector2 _start;
        private readonly Vector2 _end;

        public LineF2D(Vector2 start, Vector2 end)
        {
            _start = start;
            _end = end;
        }

        /// <summary>Gets the first end point.</summary>
        public Vector2 Start
        {
            get { return _start; }
        }

        /// <summary>Gets the second end point.</summary>
        public Vector2 End
        {
            get { return _end; }
        }
    }
}
