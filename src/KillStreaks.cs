/*
 * Numbers killstreaks 0 to 12 in declaration order; Count comes last and equals 13, the number of
 * killstreaks.
 */
namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Killstreak indexes for player init
    /// </summary>
    public enum KillStreaks
    {
        Ammo = 0,
        UAV,
        RunFaster,
        Teleport,
        Armor,
        TeamAmmo,
        OpticCamo,
        CounterUAV,
        Shield,
        TeamArmor,
        ReflectShots,
        AdvancedUAV,
        RPG,

        Count
    }
}
