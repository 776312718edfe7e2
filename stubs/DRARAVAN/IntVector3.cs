// Stand-in for the absent DRARAVAN engine's IntVector3 (a whole-number vector); the game only declares a field of it.
namespace DRARAVAN
{
    /// <summary>
    /// A vector of whole numbers. The game keeps one in a field and never reads it.
    /// </summary>
    public struct IntVector3
    {
    }
}
