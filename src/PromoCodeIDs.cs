/*
 * Numbers promo codes 0 to 16 in declaration order; PromoCodeCount comes last and equals 17.
 */
namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Promo code indexes
    /// </summary>
    public enum PromoCodeIds
    {
        UnlockAll = 0,
        AllPerks,
        AllKillstreaks,
        AllGuns,
        AllGrenades,
        Sticky,
        Spawn,
        Smoke,
        Flash,
        Concussion,
        ECM,
        AK47,
        Mag44,
        L86,
        MK11,
        MCS870,
        FNP90,

        PromoCodeCount
    }
}
