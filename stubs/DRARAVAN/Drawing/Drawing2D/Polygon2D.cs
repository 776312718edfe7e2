// Stand-in for the absent DRARAVAN engine's Polygon2D: the game only keeps (and clears) lists of polygons and of their intersection records, so the types just exist.
namespace DRARAVAN.Drawing.Drawing2D
{
    /// <summary>
    /// A 2D polygon. The game only declares lists of these and clears them; no member is used.
    /// </summary>
    public class Polygon2D
    {
        /// <summary>
        /// Record of a polygon intersection. The game only declares a list of these; no member is
        /// used.
        /// </summary>
        public struct IntersectionData
        {
        }
    }
}
