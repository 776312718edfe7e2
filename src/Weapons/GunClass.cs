/*
 * Describes each weapon type once and drives the local player's firing, reloading and bolt cycling
 * from controller input. Initialize builds one shared instance per GunID in a static registry:
 * each subclass constructor fills in stats and sprites, then RegisterAnimation derives animation
 * names from GunAbbrv and loads their clips. Each frame, Update advances the fire-rate timer and
 * ProcessInput reads the controller. ProcessInput changes the ammo counts and the player's
 * Reloading, Shouldering, UsingGun and BoltGun flags, and calls Shoot, which records stats,
 * computes spread from HUD multipliers and sends a shot message. The ClipSize and Ammo perks
 * change capacities in the same way in RechargeAmmo, Reload and ProcessInput.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.Avatars;
using DRARAVAN.Components;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.Tweener;
using DRARAVAN.Audio;
using DRARAVAN.AI;
using DRARAVAN.Input;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Screens;
using DRARAVAN.AvatarWarfare.Weapons.Upgrades;

using Microsoft.Xna.Framework.Net;

using DRARAVAN.Drawing.UI.Menus;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using DRARAVAN.Text;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    /// <summary>
    /// Subclass constructors must assign FireRateTimer, ClipCapacity, ReserveCapacity and GunAbbrv.
    /// The base constructor only loads the model and barrel tip and never creates the timer that
    /// Update and ProcessInput use.
    /// </summary>
    public class GunClass : ModelEntity
    {
        protected const float ProjectileSpeedScalar = 0.5f;
        public static Vector3 BulletSaftyOffset = new Vector3(0.5f, 0, 0);

        public Sprite sprite;
        public Sprite HUDsprite;

        public GunID ID;
        public string AssetFolder;
        public RankLevels UnlockRank;

        protected PlayerMode _playerMode;
        public PlayerMode PlayerAnimationMode
        {
            get { return _playerMode; }
        }

        /// <summary>
        /// When true, holding the shoot button keeps firing each time FireRateTimer expires;
        /// otherwise a gun fires once per press.
        /// </summary>
        public bool Automatic;
        /// <summary>
        /// Rounds loaded per Reload call; Reload applies this cap only to Shotgun instances.
        /// </summary>
        public int RoundsPerReload;
        /// <summary>
        /// Base clip size; the ClipSize perk doubles it for every gun except Olympia and RPG, so 5
        /// becomes 10.
        /// </summary>
        public int ClipCapacity;
        /// <summary>
        /// Reserve size restored by RechargeAmmo, doubled by the Ammo perk.
        /// </summary>
        public int ReserveCapacity;

        public float ShoulderMagnification;

        /// <summary>
        /// Gates firing: a shot needs the timer expired and then resets it. It is null until a
        /// subclass assigns it.
        /// </summary>
        public OneShotTimer FireRateTimer;

        public string _shoulderShootAnimation;
        public string _shoulderIdleAnimation;
        public string _shoulderWalkAnimation;

        public string _shootAnimation;
        public string _idleAnimation;
        public string _walkAnimation;
        public string _shoulderAnimation;
        public string _reloadAnimation;
        public string _takeOutAnimation;
        public string _boltAnimation;

        /// <summary>
        /// Reserve rounds outside the clip; Reload moves rounds from here into RoundsInClip.
        /// </summary>
        public int AmmoCount;

        public Vector3 BarrelTipLocation;

        /// <summary>
        /// Returns the shouldered or hip shoot animation name, as UpperIdle and UpperWalk do for
        /// their states; all these names are null until RegisterAnimation has run.
        /// </summary>
        public string UpperUsing(bool shouldering)
        {
            if (shouldering)
                return _shoulderShootAnimation;

            return _shootAnimation;
        }

        public string UpperIdle(bool shouldering)
        {
            if (shouldering)
                return _shoulderIdleAnimation;

            return _idleAnimation;
        }

        public string UpperWalk(bool shouldering)
        {
            if (shouldering)
                return _shoulderWalkAnimation;

            return _walkAnimation;
        }

        protected string _shootCue;
        public string UseSound
        {
            get { return _shootCue; }
        }

        protected string _reloadSound;
        public string ReloadSound
        {
            get { return _reloadSound; }
        }

        /// <summary>
        /// Stays null for guns whose constructor sets no bolt sound.
        /// </summary>
        protected string _boltSound;
        public string BoltSound
        {
            get { return _boltSound; }
        }

        private int _roundsInClip = 0;
        public int RoundsInClip
        {
            get
            {
                return _roundsInClip;
            }
            set
            {
                _roundsInClip = value;
            }
        }

        /// <summary>
        /// Records, at the last reload press, whether the shoot button was up; only then may a
        /// later shoot press cancel the reload.
        /// </summary>
        private bool gunReleased = false;
        /// <summary>
        /// Set by a shot fired with more than one round in the clip; it turns into the player's
        /// BoltGun flag when the shoot button is released.
        /// </summary>
        private bool _boltNeeded = false;

        public string GunName = "";
        public string GunAbbrv = "";
        public string GunDefinition = "";
        /// <summary>
        /// These defaults are overwritten per gun by subclass constructors.
        /// </summary>
        public float DamageAmount = 0.2f;
        public TimeSpan FireRate = TimeSpan.FromSeconds(.1f);
        public TimeSpan ReloadTime = TimeSpan.FromSeconds(3f);
        public TimeSpan BoltTime = TimeSpan.FromSeconds(1f);
        public TimeSpan ShoulderTime = TimeSpan.FromSeconds(0.5f);
        public TimeSpan RaiseTime = TimeSpan.FromSeconds(1f);
        public TimeSpan DropTime = TimeSpan.FromSeconds(1f);
        public Angle Recoil = Angle.FromDegrees(3.0f);
        public int ShotsPerFire = 1;

        /// <summary>
        /// Spread bounds: Shoot interpolates between the shouldered pair when shouldering,
        /// otherwise between the hip pair scaled by the HUD crosshair multiplier.
        /// </summary>
        public Angle ShoulderedMinAccuracy = Angle.FromDegrees(3);
        public Angle ShoulderedMaxAccuracy = Angle.FromDegrees(3);
        public Angle MinInnaccuracy = Angle.FromDegrees(5);
        public Angle MaxInnaccuracy = Angle.FromDegrees(10);
        public float InnaccuracySpeed = 5;

        public float ProjectileSpeed = 1000;

        /// <summary>
        /// Loads the Model asset under assetFolder through the game's content manager before the
        /// subclass sets any stats, so ID and GunAbbrv are still unset here.
        /// </summary>
        public GunClass(string assetFolder) : base(AvatarWarfareGame.Instance.Content.Load<Model>(Path.Combine(assetFolder, @"Model")))
        {
            this.AssetFolder = assetFolder;

            // A model without a bone named BarrelTip makes this lookup throw, so every weapon
            // model needs one.
            ModelBone bone = this.Model.Bones["BarrelTip"];
            // Transforming the origin by the bone's transform yields the bone's offset relative to
            // its parent bone, not an absolute world position.
            this.BarrelTipLocation =  Vector3.Transform(Vector3.Zero, bone.Transform);
        }

        /// <summary>
        /// Reused by UnlockString so repeated calls do not allocate a new builder; the returned
        /// string is a separate copy.
        /// </summary>
        StringBuilder builder = new StringBuilder();
        public string UnlockString()
        {
            builder.Length = 0;
            builder.Append("Unlock At: \n");
            // Adds one so that the first rank value displays as 1.
            builder.Concat((int)UnlockRank + 1);
            builder.Append(" - ");
            builder.Append(RankManager.RankString(UnlockRank));
            return builder.ToString();
        }

        /// <summary>
        /// Registry filled by Initialize, holding one shared instance per ID.
        /// </summary>
        protected static Dictionary<GunID, GunClass> AllGuns = new Dictionary<GunID, GunClass>();

        /// <summary>
        /// Throws KeyNotFoundException for an ID that Initialize has not added, including any call
        /// made before Initialize.
        /// </summary>
        public static GunClass GetGunType(GunID id)
        {
            return AllGuns[id];
        }

        /// <summary>
        /// Must run after the subclass constructor has set GunAbbrv, because every name is GunAbbrv
        /// plus a suffix: EBA1 gives EBA1Shoot and EBA1ShoulderIdle. Clips load from the Animation
        /// folder beside the model.
        /// </summary>
        public void RegisterAnimation()
        {
            _shoulderShootAnimation = GunAbbrv + "ShoulderShoot";
            _shoulderIdleAnimation = GunAbbrv + "ShoulderIdle";
            _shoulderWalkAnimation = GunAbbrv + "ShoulderWalk";

            _shootAnimation = GunAbbrv + "Shoot";
            _idleAnimation = GunAbbrv + "Idle";
            _walkAnimation = GunAbbrv + "Walk";
            _shoulderAnimation = GunAbbrv + "Shoulder";
            _reloadAnimation = GunAbbrv + "Reload";
            _takeOutAnimation = GunAbbrv + "TakeOut";
            _boltAnimation = GunAbbrv + "Bolt";

            string path = Path.Combine(this.AssetFolder, @"Animation");

            AvatarAnimationManager manager = AvatarAnimationManager.Instance;
            ContentManager cm = AvatarWarfareGame.Instance.Content;

            // Every clip is registered against the right hand bone; a missing clip other than Bolt
            // throws ContentLoadException out of this method.
            manager.RegisterAnimation(_shoulderShootAnimation, 
                cm.Load<AnimationClip>(Path.Combine(path, @"ShoulderShoot")), true, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_shoulderIdleAnimation, 
                cm.Load<AnimationClip>(Path.Combine(path, @"ShoulderIdle")), true, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_shoulderWalkAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"ShoulderWalk")), true, new AvatarBone[] { AvatarBone.HandRight });


            manager.RegisterAnimation(_shootAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"Shoot")), true, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_idleAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"Idle")), true, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_walkAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"Walk")), true, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_shoulderAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"Shoulder")), false, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_reloadAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"Reload")), false, new AvatarBone[] { AvatarBone.HandRight });
            manager.RegisterAnimation(_takeOutAnimation,
                cm.Load<AnimationClip>(Path.Combine(path, @"TakeOut")), false, new AvatarBone[] { AvatarBone.HandRight });
            // Only the bolt clip is optional: when it cannot be loaded the name is set to null, so
            // code reading _boltAnimation must expect null.
            try
            {
                manager.RegisterAnimation(_boltAnimation,
                    cm.Load<AnimationClip>(Path.Combine(path, @"Bolt")), false, new AvatarBone[] { AvatarBone.HandRight });
            }
            catch (ContentLoadException)
            {
                _boltAnimation = null;
            }
        }

        /// <summary>
        /// Builds every gun first and registers animations in a second pass. Assigning by indexer
        /// means a second call replaces entries rather than throwing, but it rebuilds and
        /// re-registers everything.
        /// </summary>
        public static void Initialize()
        {
            AllGuns[GunID.AK47] = new AutomaticGun(GunID.AK47, @"Weapons\AK47");
            AllGuns[GunID.M16] = new AutomaticGun(GunID.M16, @"Weapons\M16");
            AllGuns[GunID.M294] = new AutomaticGun(GunID.M294, @"Weapons\M294");
            AllGuns[GunID.L86] =  new AutomaticGun(GunID.L86, @"Weapons\L86");
            AllGuns[GunID.FNP90] =  new AutomaticGun(GunID.FNP90, @"Weapons\FNP90");
            AllGuns[GunID.MP5K] = new AutomaticGun(GunID.MP5K, @"Weapons\MP5K");
            AllGuns[GunID.MCS870] = new Shotgun(GunID.MCS870, @"Weapons\870MCS");
            AllGuns[GunID.Olympia] = new Shotgun(GunID.Olympia, @"Weapons\Olympia");
            AllGuns[GunID.PSG1] = new Sniper(GunID.PSG1, @"Weapons\PSG1");
            AllGuns[GunID.MK11] = new Sniper(GunID.MK11, @"Weapons\MK11");
            AllGuns[GunID.Colt] = new SingleShotGun(GunID.Colt, @"Weapons\Colt");
            AllGuns[GunID.Mag44] = new SingleShotGun(GunID.Mag44, @"Weapons\44MAG");
            AllGuns[GunID.RPG] = new RocketLauncher(GunID.RPG, @"Weapons\Rpg");

            foreach (KeyValuePair<GunID, GunClass> pair in AllGuns)
            {
                pair.Value.RegisterAnimation();
            }
        }

        /// <summary>
        /// Refills clip and reserve according to the local player's perk. With ClipCapacity 5 and
        /// ReserveCapacity 15, ClipSize gives 10 and 15, Ammo gives 5 and 30, and any other perk
        /// gives 5 and 15. The perk is read from the game's LocalPlayer.
        /// </summary>
        public void RechargeAmmo()
        {
            // Olympia and RPG are excluded from clip doubling; under ClipSize they fall through to
            // the final branch.
            if (AvatarWarfareGame.Instance.LocalPlayer.Perk == Perks.ClipSize && ID != GunID.Olympia && ID != GunID.RPG)
            {
                RoundsInClip = ClipCapacity * 2;
                AmmoCount = ReserveCapacity;
            }
            else if (AvatarWarfareGame.Instance.LocalPlayer.Perk == Perks.Ammo)
            {
                RoundsInClip = ClipCapacity;
                AmmoCount = ReserveCapacity * 2;
            }
            else
            {
                RoundsInClip = ClipCapacity;
                AmmoCount = ReserveCapacity;
            }
        }

        /// <summary>
        /// Moves rounds from the reserve into the clip and returns whether another call could still
        /// add rounds. Take ClipCapacity 5 with no perk, 2 rounds in the clip and 10 in reserve. A
        /// rifle loads 3 and returns false. A Shotgun with RoundsPerReload 1 loads 1, leaving 3 in
        /// the clip and 9 in reserve, and returns true.
        /// </summary>
        public virtual bool Reload()
        {
            int clipCapacity = ClipCapacity;
            if (AvatarWarfareGame.Instance.LocalPlayer.Perk == Perks.ClipSize && ID != GunID.Olympia && ID != GunID.RPG)
                clipCapacity *= 2;

            int reloadAmount = clipCapacity - RoundsInClip;
            if (this is Shotgun && reloadAmount > RoundsPerReload)
            {
                reloadAmount = RoundsPerReload;
            }

            // The reserve bounds the amount, so an empty reserve loads nothing and AmmoCount never
            // goes negative.
            if (reloadAmount > AmmoCount)
            {
                reloadAmount = AmmoCount;
            }
            RoundsInClip += reloadAmount;
            AmmoCount -= reloadAmount;



            return RoundsInClip < clipCapacity && AmmoCount > 0;
        }

        /// <summary>
        /// Runs once per frame for the gun in hand and decides shouldering, reload start and
        /// cancel, firing, and bolt cycling. Each change it makes to Reloading, UsingGun or BoltGun
        /// also sets SendStateMessage.
        /// </summary>
        public void ProcessInput(InGameHUD hud, AWControllerMapping controller)
        {
            // Shouldering needs the shoulder button held and no gun switch, reload or bolt
            // animation in progress.
            hud.LocalPlayer.Shouldering = controller.Shoulder.Held && !hud.LocalPlayer.SwitchGuns && !hud.LocalPlayer.Reloading
                && !hud.LocalPlayer.BoltAnimationPlaying;

            // While a bolt is pending, shouldering is dropped unless UsingGun is true. UsingGun is
            // true here only when the previous call returned right after a shot.
            if (hud.LocalPlayer.Shouldering && hud.LocalPlayer.BoltGun && !hud.LocalPlayer.UsingGun)
                hud.LocalPlayer.Shouldering = false;

            // Uses the same perk-adjusted capacity as Reload, so this reload check agrees with how
            // far Reload will fill the clip.
            int clipCapacity = ClipCapacity;
            if (AvatarWarfareGame.Instance.LocalPlayer.Perk == Perks.ClipSize && ID != GunID.Olympia && ID != GunID.RPG)
                clipCapacity *= 2;

            bool canReload = RoundsInClip < clipCapacity && AmmoCount > 0;
            if (canReload)
            {
                if (controller.Reload.Pressed)
                {
                    // Kept until the next reload press; if shoot was held while reload was
                    // pressed, shoot presses cannot cancel this reload.
                    gunReleased = !controller.Shoot.Held;
                    if (!hud.LocalPlayer.Reloading)
                    {
                        hud.LocalPlayer.Reloading = true;
                        AvatarWarfareGame.Instance.SendStateMessage = true;
                    }
                }
            }

            // A fresh shoot press cancels a reload in progress, letting the fire block below shoot
            // the rounds already loaded.
            if (gunReleased && controller.Shoot.Pressed)
            {
                if (hud.LocalPlayer.Reloading)
                {
                    hud.LocalPlayer.Reloading = false;
                    AvatarWarfareGame.Instance.SendStateMessage = true;
                }
            }

            // Firing needs no reload, an expired fire-rate timer, no gun switch, and no bolt
            // pending or playing.
            if (!hud.LocalPlayer.Reloading && FireRateTimer.Expired && !hud.LocalPlayer.SwitchGuns &&
                !hud.LocalPlayer.BoltAnimationPlaying && !hud.LocalPlayer.BoltGun)
            {
                // Automatic guns fire on every call while the button is held; other guns fire only
                // on the press frame.
                if ((controller.Shoot.Held && Automatic) || (controller.Shoot.Pressed))
                {
                    if (RoundsInClip > 0)
                    {
                        // A shot fired with only one round left requests no bolt cycle.
                        if (RoundsInClip > 1)
                        {
                            _boltNeeded = true;
                        }
                        // The flags are saved before the shot so that a state message is sent only
                        // if the shot changed them.
                        bool reloading = hud.LocalPlayer.Reloading;
                        bool usingGun = hud.LocalPlayer.UsingGun;

                        hud.LocalPlayer.Reloading = false;

                        Shoot(hud);
                        FireRateTimer.Reset();
                        RoundsInClip--;
                        hud.LocalPlayer.UsingGun = true;

                        hud.LocalPlayer.ApplyRecoil(Recoil);
                        canReload = RoundsInClip < clipCapacity && AmmoCount > 0;
                        // Emptying the clip while reserve remains starts a reload automatically.
                        if (RoundsInClip <= 0)
                        {
                            if (canReload)
                            {
                                hud.LocalPlayer.Reloading = true;
                            }
                        }

                        if (reloading != hud.LocalPlayer.Reloading || usingGun != hud.LocalPlayer.UsingGun)
                        {
                            AvatarWarfareGame.Instance.SendStateMessage = true;
                        }
                        // Returning here skips the UsingGun reset at the end, so UsingGun stays
                        // true until the next call that does not fire.
                        return;
                    }
                    else
                    {
                        // Pulling the trigger on an empty clip starts a reload when the reserve
                        // has rounds.
                        if (canReload)
                        {
                            hud.LocalPlayer.Reloading = true;
                            AvatarWarfareGame.Instance.SendStateMessage = true;
                        }
                    }
                }
            }

            // Releasing the trigger after a bolt-requesting shot sets BoltGun, which blocks both
            // firing and shouldering above while it stays true.
            if (controller.Shoot.Released && _boltNeeded)
            {
                hud.LocalPlayer.BoltGun = true;
                AvatarWarfareGame.Instance.SendStateMessage = true;
                _boltNeeded = false;
            }

            // Reached on every call that did not fire, so UsingGun marks only the frame of a shot.
            hud.LocalPlayer.UsingGun = false;
        }

        /// <summary>
        /// FireRateTimer must be assigned before this runs.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            FireRateTimer.Update(gameTime.ElapsedGameTime);
        }

        /// <summary>
        /// Adds one hit to this gun's counter; an ID with no case records nothing. KilledPlayer and
        /// CausedDeath follow the same pattern for kills and deaths.
        /// </summary>
        public virtual void HitPlayer()
        {
            switch (ID)
            {
                case GunID.AK47:
                    AvatarWarfareGame.Instance.PlayerStats.Ak47PlayerHits++;
                    break;
                case GunID.Colt:
                    AvatarWarfareGame.Instance.PlayerStats.ASPPlayerHits++;
                    break;
                case GunID.L86:
                    AvatarWarfareGame.Instance.PlayerStats.L86PlayerHits++;
                    break;
                case GunID.PSG1:
                    AvatarWarfareGame.Instance.PlayerStats.PSG1PlayerHits++;
                    break;
                case GunID.M16:
                    AvatarWarfareGame.Instance.PlayerStats.M16PlayerHits++;
                    break;
                case GunID.M294:
                    AvatarWarfareGame.Instance.PlayerStats.M294PlayerHits++;
                    break;
                case GunID.MP5K:
                    AvatarWarfareGame.Instance.PlayerStats.MP5kPlayerHits++;
                    break;
                case GunID.Olympia:
                    AvatarWarfareGame.Instance.PlayerStats.OlympiaPlayerHits++;
                    break;
                case GunID.MK11:
                    AvatarWarfareGame.Instance.PlayerStats.MK11PlayerHits++;
                    break;
                case GunID.Mag44:
                    AvatarWarfareGame.Instance.PlayerStats.Mag44PlayerHits++;
                    break;
                case GunID.MCS870:
                    AvatarWarfareGame.Instance.PlayerStats.MSC870PlayerHits++;
                    break;
                case GunID.FNP90:
                    AvatarWarfareGame.Instance.PlayerStats.FNP90PlayerHits++;
                    break;
                case GunID.RPG:
                    AvatarWarfareGame.Instance.PlayerStats.RPGPlayerHits++;
                    break;
            }
        }
        public virtual void KilledPlayer()
        {
            switch (ID)
            {
                case GunID.AK47:
                    AvatarWarfareGame.Instance.PlayerStats.Ak47Kills++;
                    break;
                case GunID.Colt:
                    AvatarWarfareGame.Instance.PlayerStats.ASPKills++;
                    break;
                case GunID.L86:
                    AvatarWarfareGame.Instance.PlayerStats.L86Kills++;
                    break;
                case GunID.PSG1:
                    AvatarWarfareGame.Instance.PlayerStats.PSG1Kills++;
                    break;
                case GunID.M16:
                    AvatarWarfareGame.Instance.PlayerStats.M16Kills++;
                    break;
                case GunID.M294:
                    AvatarWarfareGame.Instance.PlayerStats.M294Kills++;
                    break;
                case GunID.MP5K:
                    AvatarWarfareGame.Instance.PlayerStats.MP5kKills++;
                    break;
                case GunID.Olympia:
                    AvatarWarfareGame.Instance.PlayerStats.OlympiaKills++;
                    break;
                case GunID.MK11:
                    AvatarWarfareGame.Instance.PlayerStats.MK11Kills++;
                    break;
                case GunID.Mag44:
                    AvatarWarfareGame.Instance.PlayerStats.Mag44Kills++;
                    break;
                case GunID.MCS870:
                    AvatarWarfareGame.Instance.PlayerStats.MSC870Kills++;
                    break;
                case GunID.FNP90:
                    AvatarWarfareGame.Instance.PlayerStats.FNP90Kills++;
                    break;
                case GunID.RPG:
                    AvatarWarfareGame.Instance.PlayerStats.RPGKills++;
                    break;
            }
        }

        public virtual void CausedDeath()
        {
                        switch (ID)
            {
                case GunID.AK47:
                    AvatarWarfareGame.Instance.PlayerStats.Ak47Deaths++;
                    break;
                case GunID.Colt:
                    AvatarWarfareGame.Instance.PlayerStats.ASPDeaths++;
                    break;
                case GunID.L86:
                    AvatarWarfareGame.Instance.PlayerStats.L86Deaths++;
                    break;
                case GunID.PSG1:
                    AvatarWarfareGame.Instance.PlayerStats.PSG1Deaths++;
                    break;
                case GunID.M16:
                    AvatarWarfareGame.Instance.PlayerStats.M16Deaths++;
                    break;
                case GunID.M294:
                    AvatarWarfareGame.Instance.PlayerStats.M294Deaths++;
                    break;
                case GunID.MP5K:
                    AvatarWarfareGame.Instance.PlayerStats.MP5kDeaths++;
                    break;
                case GunID.Olympia:
                    AvatarWarfareGame.Instance.PlayerStats.OlympiaDeaths++;
                    break;
                case GunID.MK11:
                    AvatarWarfareGame.Instance.PlayerStats.MK11Deaths++;
                    break;
                case GunID.Mag44:
                    AvatarWarfareGame.Instance.PlayerStats.Mag44Deaths++;
                    break;
                case GunID.MCS870:
                    AvatarWarfareGame.Instance.PlayerStats.MSC870Deaths++;
                    break;
                case GunID.FNP90:
                    AvatarWarfareGame.Instance.PlayerStats.FNP90Deaths++;
                    break;
                case GunID.RPG:
                    AvatarWarfareGame.Instance.PlayerStats.RPGDeaths++;
                    break;
            }
        }

        /// <summary>
        /// Counts the shot, computes spread and sends one GunShotMessage. ProcessInput calls it
        /// once per trigger pull and does the clip decrement and timer reset itself.
        /// </summary>
        public virtual void Shoot(InGameHUD hud)
        {
            switch (ID)
            {
                case GunID.AK47:
                    AvatarWarfareGame.Instance.PlayerStats.Ak47ShotsFired++;
                    break;
                case GunID.Colt:
                    AvatarWarfareGame.Instance.PlayerStats.ASPShotsFired++;
                    break;
                case GunID.L86:
                    AvatarWarfareGame.Instance.PlayerStats.L86ShotsFired++;
                    break;
                case GunID.PSG1:
                    AvatarWarfareGame.Instance.PlayerStats.PSG1ShotsFired++;
                    break;
                case GunID.M16:
                    AvatarWarfareGame.Instance.PlayerStats.M16ShotsFired++;
                    break;
                case GunID.M294:
                    AvatarWarfareGame.Instance.PlayerStats.M294ShotsFired++;
                    break;
                case GunID.MP5K:
                    AvatarWarfareGame.Instance.PlayerStats.MP5kShotsFired++;
                    break;
                case GunID.MK11:
                    AvatarWarfareGame.Instance.PlayerStats.MK11ShotsFired++;
                    break;
                case GunID.Mag44:
                    AvatarWarfareGame.Instance.PlayerStats.Mag44ShotsFired++;
                    break;
                case GunID.MCS870:
                    AvatarWarfareGame.Instance.PlayerStats.MSC870ShotsFired++;
                    break;
                case GunID.FNP90:
                    AvatarWarfareGame.Instance.PlayerStats.FNP90ShotsFired++;
                    break;
                case GunID.RPG:
                    AvatarWarfareGame.Instance.PlayerStats.RPGShotsFired++;
                    break;
            }

            Angle innaccuracy;
            if (hud.LocalPlayer.Shouldering)
            {
                // Linear interpolation: with PSG1's 0.25 and 0.377 degrees and a multiplier of
                // 0.5, the spread is 0.3135 degrees; a multiplier of 1 gives the maximum.
                innaccuracy = ShoulderedMinAccuracy + (hud.InnaccuracyMultiplier) * (ShoulderedMaxAccuracy - ShoulderedMinAccuracy);
            }
            else
            {
                // Both hip bounds are scaled by the crosshair multiplier before interpolating; for
                // example, 5 and 10 degrees at crosshair 1.2 and multiplier 0 give 6 degrees.
                innaccuracy = MinInnaccuracy * hud.CrosshairSizeMultiplier + 
                    (hud.InnaccuracyMultiplier) * ((MaxInnaccuracy * hud.CrosshairSizeMultiplier) - (MinInnaccuracy * hud.CrosshairSizeMultiplier));
            }

            // Reflect shots give a bounce count of 3; otherwise 0.
            int bounces = hud.UsingReflectShots ? 3 : 0;
            // The cast requires the local player's gamer to be a LocalNetworkGamer and throws
            // otherwise; the HUD supplies the target, given this spread.
            GunShotMessage.Send((LocalNetworkGamer)hud.LocalPlayer.Gamer, hud.GetShootingTarget(innaccuracy), bounces);
            // Resetting to 1 makes the next shot start from maximum spread unless the HUD value is
            // lowered first.
            hud.InnaccuracyMultiplier = 1;
        }

        /// <summary>
        /// Each call builds a new entity around this gun's shared model.
        /// </summary>
        public virtual GunEntity CreateEntity(bool useEnvMap)
        {
            return new GunEntity(Model, useEnvMap);
        }
    }
}
