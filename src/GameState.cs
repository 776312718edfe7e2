namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Current game state: Menus, playing, review, etc.
    /// </summary>
	public enum GameState
	{
        /// <summary>
        /// Menu navigation before and between matches.
        /// </summary>
        InMenus,

        // show a leaderboard and wait for a b/start/enter to move to menus
        Review,

        // normal game play
        Playing,

        // after review, player wants to return to another match; connect to 
        // the new match and wait for others
        ReadyToRespawn,
	}
}
