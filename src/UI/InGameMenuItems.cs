namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// In-game menu items
    /// </summary>
    public enum InGameMenuItems
    {
        /// <summary>
        /// Order matches menu display order.
        /// </summary>
        Return,
        Purchase,
        Controls,
        Settings,
        Invite,
        Quit,
    }
}
