/*
 * Match types, numbered 0 for free-for-all and 1 for team deathmatch.
 */
namespace DRARAVAN.AvatarWarfare
{
    public enum GameMode
    {
        FreeForAll,
        TeamDeathmatch,
    }
}
