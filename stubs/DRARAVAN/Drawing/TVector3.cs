// Stand-in for the absent DRARAVAN engine's TVector3: the game only names it as a using-alias target, so the type just exists.
namespace DRARAVAN.Drawing
{
    /// <summary>
    /// Named by the game only in a using alias that nothing uses; it has no members.
    /// </summary>
    public struct TVector3
    {
    }
}
