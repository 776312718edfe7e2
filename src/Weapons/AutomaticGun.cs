/*
 * Configures the fully automatic guns. The constructor marks the gun as automatic and, by GunID,
 * fills in GunClass's names, icons, unlock rank, timing, ammunition, damage, accuracy, recoil and
 * sound cue names. Only six IDs have a case; any other ID leaves those properties as GunClass set
 * them. After the switch the clip is filled to the chosen capacity, so a new gun starts loaded.
 * The class adds no behaviour beyond this table of values.
 */
using System;
using Microsoft.Xna.Framework;
using WCIW360;
using DRARAVAN.Audio;
using DRARAVAN.Timers;
using DRARAVAN.Drawing.Particles.Emitters;
using DRARAVAN.Drawing.Particles.Modifiers;
using DRARAVAN.Drawing.Particles.Initalizers;
using DRARAVAN.Drawing.Particles;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.Particles.Initializers;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.Drawing.Collision;
using DRARAVAN.Drawing;
using DRARAVAN.AvatarWarfare.Drawing;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    class AutomaticGun : GunClass
    {
        /// <summary>
        /// assetFolder goes to GunClass before anything here runs; ID must be assigned before the
        /// switch because the switch reads it.
        /// </summary>
        public AutomaticGun(GunID gunID, string assetFolder) : base(assetFolder)
        {
            ID = gunID;
            // Automatic is set before the switch, so it holds for every ID, matched or not.
            this.Automatic = true;

            // Icons are fetched from the game singleton's sprite tables by fixed keys, so
            // AvatarWarfareGame.Instance and its tables must already be filled when a gun is
            // built.
            switch (ID)
            {
                case GunID.AK47:
                    this.GunName = "Assault Rifle 47";
                    this.GunAbbrv = "AR-47";
                    this.GunDefinition = "Compact and powerful assault rifle";
                    // Sprite keys mostly match the ID name; FNP90 is the exception and looks up
                    // "P90" and "P90HUD".
                    this.sprite = AvatarWarfareGame.Instance._dxtIconSprites["AK47"];
                    this.HUDsprite = AvatarWarfareGame.Instance._uiSprites["AK47HUD"];
                    this.UnlockRank = RankLevels.Corporal;
                    // FireRateTimer interval of 0.08 s; at one shot per interval that is 12.5
                    // shots a second, against about 15.6 for the 0.064 s guns and about 8.9 for
                    // the 0.112 s LMG 294.
                    this.FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.08f));
                    this.ReloadTime = TimeSpan.FromSeconds(2.5f);
                    // RaiseTime, DropTime and ShoulderTime are durations in seconds, e.g. 0.95 s
                    // to raise this rifle and 0.25 s to shoulder it.
                    this.RaiseTime = TimeSpan.FromSeconds(.95);
                    this.DropTime = TimeSpan.FromSeconds(.6f);
                    this.ShoulderTime = TimeSpan.FromSeconds(.25f);
                    // The chained assignment sets RoundsPerReload and ClipCapacity to the same 30;
                    // a ReserveCapacity of 90 holds three more full clips.
                    this.RoundsPerReload = this.ClipCapacity = 30;
                    this.ReserveCapacity = 90;
                    this.ProjectileSpeed = 250;
                    // Damage is a fraction of 1: at 1/3 three hits add up to 1, against two hits
                    // at 1/2 and four at 1/4 elsewhere in this switch.
                    this.DamageAmount = 1 / 3f;
                    this.ShoulderMagnification = 1.35f;
                    // In every case here the shouldered accuracy pair lies below the unshouldered
                    // pair, e.g. 0.625 to 1.4 degrees against 2 to 4.625 for this rifle.
                    this.ShoulderedMinAccuracy = Angle.FromDegrees(0.625f);
                    this.ShoulderedMaxAccuracy = Angle.FromDegrees(1.4);
                    this.MinInnaccuracy = Angle.FromDegrees(2f);
                    this.MaxInnaccuracy = Angle.FromDegrees(4.625);
                    // All six guns share a 3-degree Recoil and a ProjectileSpeed of 250.
                    this.Recoil = Angle.FromDegrees(3);
					// Sound cue names are plain strings; the two rifles use GunShot3 and
					// AssaultReload, and the other four use GunShot2 and Reload.
					this._shootCue = "GunShot3";
					this._reloadSound = "AssaultReload";
					break;

                // No UnlockRank is set for this gun, so it keeps whatever GunClass assigns; the
                // same holds for M294 and MP5K.
                case GunID.M16: 
                    this.GunName = "Military Rifle 16";
                    this.GunAbbrv = "MR16";
                    this.GunDefinition = "A light and compact assault rifle with a high rate of fire";
                    this.sprite = AvatarWarfareGame.Instance._dxtIconSprites["M16"];
                    this.HUDsprite = AvatarWarfareGame.Instance._uiSprites["M16HUD"];
                    this.FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.064f));
                    this.ReloadTime = TimeSpan.FromSeconds(2.03f);
                    this.RaiseTime = TimeSpan.FromSeconds(.75f);
                    this.DropTime = TimeSpan.FromSeconds(.45f);
                    this.ShoulderTime = TimeSpan.FromSeconds(.25f);
                    this.RoundsPerReload = this.ClipCapacity = 30;
                    this.ReserveCapacity = 90;
                    this.ProjectileSpeed = 250;
                    this.DamageAmount = 1 / 3f;
                    this.ShoulderMagnification = 1.30f;
                    this.ShoulderedMinAccuracy = Angle.FromDegrees(0.75);
                    this.ShoulderedMaxAccuracy = Angle.FromDegrees(1.85);
                    this.MinInnaccuracy = Angle.FromDegrees(1.875);
                    this.MaxInnaccuracy = Angle.FromDegrees(4.625);
                    this.Recoil = Angle.FromDegrees(3);
					this._shootCue = "GunShot3";
					this._reloadSound = "AssaultReload";
					break;

                // This gun has the largest clip and the longest interval: 100 rounds in the clip,
                // a reserve of 100 (one refill), a 9.7 s reload and 1/2 damage per hit.
                case GunID.M294: 
                    this.GunName = "LMG 294";
                    this.GunAbbrv = "LMG294";
                    this.GunDefinition = "A large powerful light machine gun with a very large clip capacity";
                    this.sprite = AvatarWarfareGame.Instance._dxtIconSprites["M294"];
                    this.HUDsprite = AvatarWarfareGame.Instance._uiSprites["M294HUD"];
                    this.FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.112f));
                    this.ReloadTime = TimeSpan.FromSeconds(9.7f);
                    this.RaiseTime = TimeSpan.FromSeconds(.95f);
                    this.DropTime = TimeSpan.FromSeconds(.6f);
                    this.ShoulderTime = TimeSpan.FromSeconds(.35f);
                    this.RoundsPerReload = this.ClipCapacity = 100;
                    this.ReserveCapacity = 100;
                    this.ProjectileSpeed = 250;
                    this.DamageAmount = 1 / 2f;
                    this.ShoulderMagnification = 1.30f;
                    this.ShoulderedMinAccuracy = Angle.FromDegrees(1.25);
                    this.ShoulderedMaxAccuracy = Angle.FromDegrees(3.4);
                    this.MinInnaccuracy = Angle.FromDegrees(2.5);
                    this.MaxInnaccuracy = Angle.FromDegrees(6.875);
                    this.Recoil = Angle.FromDegrees(3);
					this._shootCue = "GunShot2";
					this._reloadSound = "Reload";
					break;

                // Same clip, reserve, fire interval and damage as the AR-47, but with a 3.75 s
                // reload and different accuracy angles.
                case GunID.L86: 
                    this.GunName = "Light 86 Machine Gun";
                    this.GunAbbrv = "L86";
                    this.GunDefinition = "Powerful light machine gun with a quick reload clip";
                    this.sprite = AvatarWarfareGame.Instance._dxtIconSprites["L86"];
                    this.HUDsprite = AvatarWarfareGame.Instance._uiSprites["L86HUD"];
                    this.UnlockRank = RankLevels.CommandSergeantMajor;
                    this.FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.08f));
                    this.ReloadTime = TimeSpan.FromSeconds(3.75f);
                    this.RaiseTime = TimeSpan.FromSeconds(.95f);
                    this.DropTime = TimeSpan.FromSeconds(.6f);
                    this.ShoulderTime = TimeSpan.FromSeconds(.35f);
                    this.RoundsPerReload = this.ClipCapacity = 30;
                    this.ReserveCapacity = 90;
                    this.ProjectileSpeed = 250;
                    this.DamageAmount = 1 / 3f;
                    this.ShoulderMagnification = 1.30f;
                    this.ShoulderedMinAccuracy = Angle.FromDegrees(1.25);
                    this.ShoulderedMaxAccuracy = Angle.FromDegrees(3.4);
                    this.MinInnaccuracy = Angle.FromDegrees(1.75);
                    this.MaxInnaccuracy = Angle.FromDegrees(4.75);
                    this.Recoil = Angle.FromDegrees(3);
					this._shootCue = "GunShot2";
					this._reloadSound = "Reload";
					break;

                // 32-round clip with a 96 reserve (three refills) and the tightest shouldered
                // accuracy here, 0.25 to 0.6 degrees, paired with 1/4 damage per hit.
                case GunID.FNP90: 
                    this.GunName = "Machine Pistol 90";
                    this.GunAbbrv = "CMP90";
                    this.GunDefinition = "A versatile machine pistol with a high rate of fire";
                    this.sprite = AvatarWarfareGame.Instance._dxtIconSprites["P90"];
                    this.HUDsprite = AvatarWarfareGame.Instance._uiSprites["P90HUD"];
                    this.UnlockRank = RankLevels.SergeantFirstClass;
                    this.FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.064f));
                    this.ReloadTime = TimeSpan.FromSeconds(2.4f);
                    this.RaiseTime = TimeSpan.FromSeconds(.7f);
                    this.DropTime = TimeSpan.FromSeconds(.42f);
                    this.ShoulderTime = TimeSpan.FromSeconds(.2f);
                    this.RoundsPerReload = this.ClipCapacity = 32;
                    this.ReserveCapacity = 96;
                    this.ProjectileSpeed = 250;
                    this.DamageAmount = 1 / 4f;
                    this.ShoulderMagnification = 1.30f;
                    this.ShoulderedMinAccuracy = Angle.FromDegrees(0.25);
                    this.ShoulderedMaxAccuracy = Angle.FromDegrees(0.6);
                    this.MinInnaccuracy = Angle.FromDegrees(0.875);
                    this.MaxInnaccuracy = Angle.FromDegrees(2.125);
                    this.Recoil = Angle.FromDegrees(3);
					this._shootCue = "GunShot2";
					this._reloadSound = "Reload";
					break;

                // Shares its unshouldered angles, 0.875 to 2.125 degrees, with the Machine Pistol
                // 90, but fires every 0.08 s and reloads in 2.9 s.
                case GunID.MP5K: 
                    this.GunName = "SMG5k";
                    this.GunAbbrv = "SMG5k";
                    this.GunDefinition = "A compact yet powerful submachine gun";
                    this.sprite = AvatarWarfareGame.Instance._dxtIconSprites["MP5K"];
                    this.HUDsprite = AvatarWarfareGame.Instance._uiSprites["MP5KHUD"];
                    this.FireRateTimer = new OneShotTimer(TimeSpan.FromSeconds(.08f));
                    this.ReloadTime = TimeSpan.FromSeconds(2.9f);
                    this.RaiseTime = TimeSpan.FromSeconds(.75f);
                    this.DropTime = TimeSpan.FromSeconds(.7f);
                    this.ShoulderTime = TimeSpan.FromSeconds(.2f);
                    this.RoundsPerReload = this.ClipCapacity = 30;
                    this.ReserveCapacity = 90;
                    this.ProjectileSpeed = 250;
                    this.DamageAmount = 1 / 3f;
                    this.ShoulderMagnification = 1.30f;
                    this.ShoulderedMinAccuracy = Angle.FromDegrees(0.375);
                    this.ShoulderedMaxAccuracy = Angle.FromDegrees(0.91);
                    this.MinInnaccuracy = Angle.FromDegrees(0.875);
                    this.MaxInnaccuracy = Angle.FromDegrees(2.125);
                    this.Recoil = Angle.FromDegrees(3);
					this._shootCue = "GunShot2";
					this._reloadSound = "Reload";
					break;
            }

            // Must stay after the switch: it copies whichever ClipCapacity the case set, so each
            // gun starts full; an unmatched ID copies GunClass's value.
            this.RoundsInClip = this.ClipCapacity;
        }

        
    }
}
