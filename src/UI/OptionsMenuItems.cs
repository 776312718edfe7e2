namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Options menu items
    /// </summary>
    public enum OptionsMenuItems
    {
        /// <summary>
        /// Order matches menu display order.
        /// </summary>
        Controls,
        Settings,
        MainMenu,
        Credits,
    }
}
