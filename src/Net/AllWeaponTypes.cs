/*
 * Uses the same names and values 0 to 12 as GunID, then adds Melee (13) and Grenade (14).
 */
namespace DRARAVAN.AvatarWarfare.Net
{
    public enum AllWeaponTypes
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
        Melee,
        Grenade,
    }
}
