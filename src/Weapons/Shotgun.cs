/*
 * Sets up the two shotguns from their GunID, filling in name, sprites, and ballistic, timing and
 * accuracy stats, and starts each with a full clip. Shoot counts the shot in the per-gun stats and
 * derives the spread from the HUD's inaccuracy and crosshair multipliers. It then sends the shot
 * over the network as a ShotgunShotMessage.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.AvatarWarfare.Net;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    class Shotgun : GunClass
    {
        /// <summary>
        /// Defaults come first: one round per reload and not automatic. Any ID other than the two
        /// handled cases keeps only these defaults and whatever the base sets.
        /// </summary>
        public Shotgun(GunID gunID, string assetFolder) : base(assetFolder)
        {
            ID = gunID;
            RoundsPerReload = 1;
            Automatic = false;

            switch (ID)
            {
                case GunID.MCS870:
                    GunName = "Combat Shotgun 80";
                    GunAbbrv = "CPS 80";
                    GunDefinition = "Pump action shotgun outfitted with combat stock and grips";

                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["MCS870"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["MCS870HUD"];

                    // Of the two cases, only this one sets UnlockRank.
                    UnlockRank = RankLevels.Major2;
                    FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(0.1920f));
                    ReloadTime = TimeSpan.FromSeconds(0.5670f);
                    RaiseTime = TimeSpan.FromSeconds(0.75);
                    DropTime = TimeSpan.FromSeconds(0.75);
                    ShoulderTime = TimeSpan.FromSeconds(0.2);

                    // At one shell per 0.567 s reload, refilling all 8 takes about 4.5 s.
                    RoundsPerReload = 1;
                    ClipCapacity = 8;
                    ReserveCapacity = 24;
                    ProjectileSpeed = 187.5f;
                    DamageAmount = 0.25f;

                    ShoulderMagnification = 1.3f;
                    ShoulderedMinAccuracy = Angle.FromDegrees(3.375);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(5.375);
                    MinInnaccuracy = Angle.FromDegrees(3.375);
                    MaxInnaccuracy = Angle.FromDegrees(5.375);
                    Recoil = Angle.FromDegrees(10);

                    _shootCue = "Shotgun";
                    _reloadSound = "ShotGunReload";
                    break;

                case GunID.Olympia:
                    GunName = "Double Barrel Shotgun";
                    GunAbbrv = "DBS";
                    GunDefinition = "A sturdy double barrel break loading shotgun";

                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["Olympia"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["OlympiaHUD"];

                    FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(0.283f));
                    ReloadTime = TimeSpan.FromSeconds(3.300f);
                    RaiseTime = TimeSpan.FromSeconds(0.75);
                    DropTime = TimeSpan.FromSeconds(0.550f);
                    ShoulderTime = TimeSpan.FromSeconds(0.2);

                    // Both shells load in one 3.3 s reload, filling the two-round clip.
                    RoundsPerReload = 2;
                    ClipCapacity = 2;
                    ReserveCapacity = 18;
                    ProjectileSpeed = 187.5f;
                    DamageAmount = 0.33333334f;

                    ShoulderMagnification = 1.3f;
                    ShoulderedMinAccuracy = Angle.FromDegrees(3.25);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(5.25);
                    MinInnaccuracy = Angle.FromDegrees(3.25);
                    MaxInnaccuracy = Angle.FromDegrees(5.25);
                    Recoil = Angle.FromDegrees(10);

                    _shootCue = "Shotgun";
                    _reloadSound = "ShotGunReload";
                    break;
            }

            // Every shotgun starts with a full clip.
            RoundsInClip = ClipCapacity;
        }

        public override void Shoot(InGameHUD hud)
        {
            switch (ID)
            {
                case GunID.Olympia:
                    AvatarWarfareGame.Instance.PlayerStats.OlympiaShotsFired++;
                    break;
                case GunID.MCS870:
                    AvatarWarfareGame.Instance.PlayerStats.MSC870ShotsFired++;
                    break;
            }
            Angle innaccuracy;
            // Shouldered spread interpolates between the shouldered bounds by
            // InnaccuracyMultiplier. Hip spread interpolates between the normal bounds, each
            // scaled by CrosshairSizeMultiplier. Example: the MCS870 at the hip with multiplier
            // 0.5 and crosshair scale 1 gives 3.375 + 0.5 × 2 = 4.375 degrees.
            if (hud.LocalPlayer.Shouldering)
                innaccuracy = ShoulderedMinAccuracy + hud.InnaccuracyMultiplier * (ShoulderedMaxAccuracy - ShoulderedMinAccuracy);
            else
                innaccuracy = MinInnaccuracy * hud.CrosshairSizeMultiplier + hud.InnaccuracyMultiplier * (MaxInnaccuracy * hud.CrosshairSizeMultiplier - MinInnaccuracy * hud.CrosshairSizeMultiplier);


            // Reflect shots give a bounce count of 3; otherwise 0.
            int bounces = (hud.UsingReflectShots ? 3 : 0);
            ShotgunShotMessage.Send((LocalNetworkGamer)hud.LocalPlayer.Gamer, innaccuracy, bounces);
            // With the multiplier left at 1, the next shot's spread sits at the max bound unless
            // something lowers it first.
            hud.InnaccuracyMultiplier = 1;
        }
    }
}
