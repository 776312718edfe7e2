/*
 * Numbers guns 0 to 12; AllWeaponTypes repeats these values and adds melee and grenade after them.
 */
namespace DRARAVAN.AvatarWarfare.Weapons
{
    /// <summary>
    /// IDs representing each gun
    /// </summary>
    public enum GunID
    {
        AK47 = 0,
        M16,
        M294,
        L86, 
        Colt, 
        Mag44, 
        MCS870, 
        Olympia, 
        MK11, 
        FNP90, 
        MP5K,
        RPG,
        PSG1,
    }
}
