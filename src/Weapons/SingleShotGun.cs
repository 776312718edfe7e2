/*
 * Configures a non-automatic gun's stats from its GunID. The constructor sets names, icons,
 * timing, ammo, damage, accuracy, recoil and sounds for the Colt or the Mag44, then fills the
 * clip. An ID that matches neither case sets only ID and Automatic here and keeps the base class
 * values for everything else.
 */
using System;
using DRARAVAN.AvatarWarfare.Primitives;
using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    class SingleShotGun : GunClass
    {
        public SingleShotGun(GunID gunID, string assetFolder)
            : base(assetFolder)
        {
            this.ID = gunID;
            this.Automatic = false;

            switch (ID)
            {
                case GunID.Colt:

                    GunName = "Advanced Pistol 40";
                    GunAbbrv = "AP 40";
                    GunDefinition = "Semi-automatic pistol with a 7 round clip";
                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["Colt"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["ColtHUD"];
                    FireRateTimer = new DRARAVAN.Timers.OneShotTimer(TimeSpan.FromSeconds(0.064));
                    ReloadTime = TimeSpan.FromSeconds(1.25);
                    RaiseTime = TimeSpan.FromSeconds(0.25);
                    DropTime = TimeSpan.FromSeconds(0.25);
                    ShoulderTime = TimeSpan.FromSeconds(0.15);
                    // The chained assignment makes a reload refill the whole clip. The reserve of
                    // 21 is three full clips.
                    RoundsPerReload = this.ClipCapacity = 7;
                    ReserveCapacity = 21;
                    ProjectileSpeed = 225;

                    // The Colt gets a third of the damage value, against 0.5 for the Mag44, which
                    // also fires on a slower 0.096 s timer.
                    DamageAmount = 1f / 3f;
                    ShoulderMagnification = 1;
                    // Shouldered accuracy angles are half the unshouldered ones here: 0.625 to
                    // 1.25 degrees against 1.25 to 2.5 degrees.
                    ShoulderedMinAccuracy = Angle.FromDegrees(0.625);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(1.25);
                    MinInnaccuracy = Angle.FromDegrees(1.25);
                    MaxInnaccuracy = Angle.FromDegrees(2.50);
                    Recoil = Angle.FromDegrees(3);
                    _shootCue = "GunShot4";
                    _reloadSound = "Reload";
                    break;


                case GunID.Mag44:

                    GunName = "King Caliber 44";
                    GunAbbrv = "KC44";
                    GunDefinition = "A large and powerful high caliber revolver";
                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["Mag44"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["Mag44HUD"];
                    // Only the Mag44 sets an unlock rank, and the Colt keeps the base class value.
                    UnlockRank = RankLevels.FirstSergeant2;
                    FireRateTimer = new DRARAVAN.Timers.OneShotTimer(TimeSpan.FromSeconds(0.096));
                    ReloadTime = TimeSpan.FromSeconds(1.6);
                    RaiseTime = TimeSpan.FromSeconds(0.30);
                    DropTime = TimeSpan.FromSeconds(0.30);
                    ShoulderTime = TimeSpan.FromSeconds(0.15);
                    // Six rounds per clip, so the 21-round reserve is three and a half clips.
                    RoundsPerReload = this.ClipCapacity = 6;
                    ReserveCapacity = 21;
                    ProjectileSpeed = 225;

                    DamageAmount = 0.5f;
                    ShoulderMagnification = 1;
                    ShoulderedMinAccuracy = Angle.FromDegrees(0.375);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(0.75);
                    MinInnaccuracy = Angle.FromDegrees(1.25);
                    MaxInnaccuracy =Angle.FromDegrees( 2.5);
                    Recoil = Angle.FromDegrees(3);
                    _shootCue = "GunShot4";
                    _reloadSound = "Reload";
                    break;

            }

            // This runs after the switch so the gun starts with a full clip at the capacity chosen
            // above.
            RoundsInClip = this.ClipCapacity;
        }
    }
}
