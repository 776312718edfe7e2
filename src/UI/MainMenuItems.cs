/*
 * Values follow declaration order, from PlayOnline 0 to HighScores 7, with Quit at 5 ahead of
 * Awards and HighScores.
 */
namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Main menu items
    /// </summary>
    public enum MainMenuItems
    {
        PlayOnline,
        PlayLocally,
        Purchase,
        Redeem,
        Options,
        Quit,
        Awards,
        HighScores,
    }
}
