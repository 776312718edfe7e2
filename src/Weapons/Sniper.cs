/*
 * Configures two single-fire scoped rifles, MK11 and PSG1, filling in GunClass stats, sprites,
 * sounds and fire-rate timer by ID, then starts with a full clip.
 */
using System;
using DRARAVAN.Timers;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    class Sniper : GunClass
    {
        public Sniper(GunID gunID, string assetFolder)
            : base(assetFolder)
        {
            ID = gunID;
            // Non-automatic, so ProcessInput fires only on the frame the trigger is pressed.
            Automatic = false;
            switch (ID)
            {
                case GunID.MK11:
                    GunName = "Semi-Auto Rifle 11";
                    GunAbbrv = "SAR11";
                    GunDefinition = "A semi-automatic repeating sniper rifle";
                    // These sprite lookups throw if the game's dictionaries lack these keys.
                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["MK11"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["MK11HUD"];
                    UnlockRank = RankLevels.FirstLieutenant2;
                    // The fire-rate timer is created only inside these cases; an ID with no case
                    // leaves FireRateTimer null and ClipCapacity 0.
                    FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.256f));
                    ReloadTime = TimeSpan.FromSeconds(3.2f);
                    RaiseTime = TimeSpan.FromSeconds(1.15f);
                    DropTime = TimeSpan.FromSeconds(0.85f);
                    ShoulderTime = TimeSpan.FromSeconds(0.4f);
                    DamageAmount = 0.5f;
                    ReserveCapacity = 15;
                    // Chained assignment sets both the clip size and the per-reload count to 5;
                    // RoundsPerReload matters only for Shotgun in Reload.
                    RoundsPerReload = ClipCapacity = 5;
                    ProjectileSpeed = 375;
                    ShoulderMagnification = 4.3f;
                    ShoulderedMinAccuracy = Angle.FromDegrees(0.25f);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(0.36);
                    MinInnaccuracy = Angle.FromDegrees(6.875);
                    MaxInnaccuracy = Angle.FromDegrees(10f);
                    Recoil = Angle.FromDegrees(12f);
                    _shootCue = "GunShot1";
                    _reloadSound = "AssaultReload";
                    break;
                // PSG1 sets no UnlockRank, so it keeps that field's default value; unlike MK11, it
                // sets a bolt sound.
                case GunID.PSG1:
                    GunName = "Elite Bolt Action Rifle 1";
                    GunAbbrv = "EBA1";
                    GunDefinition = "A highly accurate and powerful bolt action rifle";
                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["PSG1"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["PSG1HUD"];
                    FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(1));
                    ReloadTime = TimeSpan.FromSeconds(3.3f);
                    RaiseTime = TimeSpan.FromSeconds(1.3f);
                    DropTime = TimeSpan.FromSeconds(1);
                    ShoulderTime = TimeSpan.FromSeconds(0.4f);
                    RoundsPerReload = ClipCapacity = 5;
                    ReserveCapacity = 15;
                    ProjectileSpeed = 225;
                    DamageAmount = 0.5f;
                    ShoulderMagnification = 4.3f;
                    ShoulderedMinAccuracy = Angle.FromDegrees(0.25);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(0.377);
                    MinInnaccuracy = Angle.FromDegrees(6.625);
                    MaxInnaccuracy = Angle.FromDegrees(10f);
                    Recoil = Angle.FromDegrees(10f);
                    _boltSound = "RifleBolt";
                    _shootCue = "GunShot1";
                    _reloadSound = "AssaultReload";
                    break;
            }
            // Starts with a full clip at base capacity; perk doubling happens only in RechargeAmmo
            // and Reload.
            RoundsInClip = ClipCapacity;
        }
    }
}
