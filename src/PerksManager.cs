/*
 * Holds the lookup data for the Perks enum: icon sprites and unlock ranks live in static arrays
 * sized by Perks.Count and indexed by each perk's integer value, and switch statements supply the
 * display names and descriptions. The static constructor fills both arrays from the game's icon
 * sprite table the first time the class is used. PerkUnlockString joins the two tables, reading a
 * perk's rank from UnlockRanks and that rank's name from RankManager.RankString.
 */
using System;
using System.Linq;
using System.Text;
using DRARAVAN.Drawing;
using DRARAVAN.Text;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Manager for the Perks data.
    /// </summary>
    public class PerksManager
    {
        /// <summary>
        /// Sprites for the Icons of the perks.
        /// </summary>
        public static Sprite[] Sprites = new Sprite[(int)Perks.Count];

        /// <summary>
        /// Static field initializers run before this body, including the one for UnlockRanks even
        /// though it is declared further down, so both arrays already exist here. The body reads
        /// AvatarWarfareGame.Instance._dxtIconSprites, so the class must not be touched before the
        /// game instance and its icon table are ready.
        /// </summary>
        static PerksManager()
        {
            // Each slot is indexed by the enum value, so every perk below Count needs an entry
            // here; a missed one is left null in Sprites.
            Sprites[(int)Perks.Ammo] = AvatarWarfareGame.Instance._dxtIconSprites["Ammo"];
            Sprites[(int)Perks.BlastShield] = AvatarWarfareGame.Instance._dxtIconSprites["BlastShield"];
            Sprites[(int)Perks.BlindEye] = AvatarWarfareGame.Instance._dxtIconSprites["BlindEye"];
            Sprites[(int)Perks.ClipSize] = AvatarWarfareGame.Instance._dxtIconSprites["ClipSize"];
            Sprites[(int)Perks.ExtremeConditioning] = AvatarWarfareGame.Instance._dxtIconSprites["ExtremeConditioning"];
            Sprites[(int)Perks.Grenades] = AvatarWarfareGame.Instance._dxtIconSprites["Grenades"];
            Sprites[(int)Perks.Hardline] = AvatarWarfareGame.Instance._dxtIconSprites["Hardline"];
            Sprites[(int)Perks.Marksman] = AvatarWarfareGame.Instance._dxtIconSprites["Marksman"];
            Sprites[(int)Perks.QuickDraw] = AvatarWarfareGame.Instance._dxtIconSprites["QuickDraw"];
            Sprites[(int)Perks.Recon] = AvatarWarfareGame.Instance._dxtIconSprites["Recon"];
            Sprites[(int)Perks.Silencer] = AvatarWarfareGame.Instance._dxtIconSprites["Silencer"];
            Sprites[(int)Perks.SleightOfHand] = AvatarWarfareGame.Instance._dxtIconSprites["SleightOfHand"];
            Sprites[(int)Perks.Stalker] = AvatarWarfareGame.Instance._dxtIconSprites["Stalker"];
            Sprites[(int)Perks.SteadyAim] = AvatarWarfareGame.Instance._dxtIconSprites["SteadyAim"];
            // None has no icon of its own and reuses the Ammo sprite, so a slot that PerkString
            // shows as Locked still has something to draw.
            Sprites[(int)Perks.None] = AvatarWarfareGame.Instance._dxtIconSprites["Ammo"];

            // Rank thresholds are set per perk and do not follow the enum order. PerkUnlockString
            // reads them, and None pairs with Private.
            UnlockRanks[(int)Perks.Ammo] = RankLevels.Colonel2;
            UnlockRanks[(int)Perks.BlastShield] = RankLevels.Colonel;
            UnlockRanks[(int)Perks.BlindEye] = RankLevels.BrigadierGeneral2;
            UnlockRanks[(int)Perks.ClipSize] = RankLevels.PrivateFirstClass;
            UnlockRanks[(int)Perks.ExtremeConditioning] = RankLevels.LieutenantColonel;
            UnlockRanks[(int)Perks.Grenades] = RankLevels.MajorGeneral2;
            UnlockRanks[(int)Perks.Hardline] = RankLevels.LieutenantGeneral;
            UnlockRanks[(int)Perks.Marksman] = RankLevels.Captain2;
            UnlockRanks[(int)Perks.QuickDraw] = RankLevels.CommandSergeantMajor2;
            UnlockRanks[(int)Perks.Recon] = RankLevels.Major;
            UnlockRanks[(int)Perks.Silencer] = RankLevels.LieutenantColonel2;
            UnlockRanks[(int)Perks.SleightOfHand] = RankLevels.StaffSergeant;
            UnlockRanks[(int)Perks.Stalker] = RankLevels.Sergeant;
            UnlockRanks[(int)Perks.SteadyAim] = RankLevels.LieutenantGeneral2;
            UnlockRanks[(int)Perks.None] = RankLevels.Private;
        }

        /// <summary>
        /// The ranks that are unlocked with each perk.
        /// </summary>
        public static RankLevels[] UnlockRanks = new RankLevels[(int)Perks.Count];

        /// <summary>
        /// The perk as a display string.
        /// </summary>
        public static string PerkString(Perks perk)
        {
            // Maps each perk to its display name. Names of two or more words gain spaces, and None
            // reads as Locked rather than as a perk name.
            switch (perk)
            {
                case Perks.Ammo:
                    return "Ammo";
                case Perks.BlastShield:
                    return "Blast Shield";
                case Perks.BlindEye:
                    return "Blind Eye";
                case Perks.ClipSize:
                    return "Clip Size";
                case Perks.ExtremeConditioning:
                    return "Extreme Conditioning";
                case Perks.Grenades:
                    return "Grenades";
                case Perks.Hardline:
                    return "Hardline";
                case Perks.Marksman:
                    return "Marksman";
                case Perks.QuickDraw:
                    return "Quick Draw";
                case Perks.Recon:
                    return "Recon";
                case Perks.Silencer:
                    return "Silencer";
                case Perks.SleightOfHand:
                    return "Sleight Of Hand";
                case Perks.Stalker:
                    return "Stalker";
                case Perks.SteadyAim:
                    return "Steady Aim";
                case Perks.None:
                    return "Locked";
                default:
                    // Any value without a case, Count included, yields an empty string instead
                    // of throwing.
                    return "";
            }
        }

        /// <summary>
        /// The perk definition as a display string.
        /// </summary>
        public static string PerkDefinitionString(Perks perk)
        {
            // Unlike PerkString, there is no None case here, so a locked slot falls to the default
            // and gets an empty description. The two longest texts carry an embedded newline that
            // splits them over two lines.
            switch (perk)
            {
                case Perks.Ammo:
                    return "Reserve Holds Twice As Much Ammo";
                case Perks.BlastShield:
                    return "Reduce Grenade Damage By Half";
                case Perks.BlindEye:
                    return "Don't Show Up On Radar";
                case Perks.ClipSize:
                    return "Clip Holds Twice As Much Ammo";
                case Perks.ExtremeConditioning:
                    return "Run Twice As Long";
                case Perks.Grenades:
                    return "Equipped With 3 Grenades";
                case Perks.Hardline:
                    return "Reduce Tagstreaks By 1";
                case Perks.Marksman:
                    return "Identify Targets From Farther Away";
                case Perks.QuickDraw:
                    return "Aim Down Sights Twice As Fast";
                case Perks.Recon:
                    return "No Footstep Noise";
                case Perks.Silencer:
                    return "Gunshots Don't Show Up On Radar";
                case Perks.SleightOfHand:
                    return "Reload Twice As Fast";
                case Perks.Stalker:
                    return "Move Faster While Aiming Down The \nSights";
                case Perks.SteadyAim:
                    return "Increase Accuracy When Firing From \nThe Hip";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Perk unlock string for a perk.
        /// </summary>
        public static string PerkUnlockString(Perks perk)
        {
            // The builder is local, so each call returns a new string and nothing is kept between
            // calls.
            StringBuilder builder = new StringBuilder();
            builder.Length = 0;
            builder.Append("Unlock At: \n");
            // Shows the rank as a one-based number, the enum value plus one, so a rank whose value
            // is 4 appears as 5. With that rank, the full result is the "Unlock At:" header, a
            // newline, then "5 - " followed by the rank's name.
            builder.Concat((int)UnlockRanks[(int)perk] + 1);
            builder.Append(" - ");
            // An out-of-range perk would fail on the array index before this point, because
            // UnlockRanks only holds Count entries.
            builder.Append(RankManager.RankString(UnlockRanks[(int)perk]));
            return builder.ToString();
        }
    }
}
