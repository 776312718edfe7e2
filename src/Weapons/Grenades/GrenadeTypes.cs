namespace DRARAVAN.AvatarWarfare.Weapons.Grenades
{
    /// <summary>
    /// IDs representing each grenade class
    /// </summary>
    public enum GrenadeTypes
    {
        Normal = 0,
        Sticky,
        Flash,
        Smoke,
        Concussion,
        Spawn,
        ECM,

        /// <summary>
        /// Number of grenade types. It must stay last.
        /// </summary>
        Count
    }
}
