/*
 * Numbers perks from 0 in declaration order; None is 14 and is counted among them, so Count is 15.
 */
namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Perk indexes for player init
    /// </summary>
    public enum Perks
    {
        SleightOfHand = 0,
        Silencer,
        Recon,
        SteadyAim,
        BlindEye,
        QuickDraw,
        Marksman,
        Stalker,
        Hardline,
        BlastShield,
        ExtremeConditioning,
        Ammo,
        Grenades,
        ClipSize,
        None,
        
        Count
    }
}
