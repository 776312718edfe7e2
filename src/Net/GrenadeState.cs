namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Various states a grenade can be in..
    /// </summary>
    public enum GrenadeState
    {
        /// <summary>
        /// Grenade lifecycle event.
        /// </summary>
        Create = 0,
        Explode
    }
}
