/*
 * Drives the avatar preview beside the equip menu. It pushes the equip screen, then a scene screen
 * with the local avatar, a look-at camera and the current gun in the right hand. Each Update,
 * random one-shot timers toggle walking, shouldering and reloading. The menu selection, after a
 * one-second dwell, swaps between the two HUD guns or throws the lethal or tactical grenade. A
 * state machine on animation slot 2 sequences reload, drop, raise, shoulder and unshoulder clips.
 * Slot 0 holds the stand or walk clip, slot 4 the idle head and slot 6 the grenade throw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
using DRARAVAN.Avatars;
using AvatarDescription = Microsoft.Xna.Framework.GamerServices.AvatarDescription;
using AvatarAnimationPreset = Microsoft.Xna.Framework.GamerServices.AvatarAnimationPreset;
using AvatarBone = Microsoft.Xna.Framework.GamerServices.AvatarBone;
using DRARAVAN.AvatarWarfare.Weapons.Rifles;
using DRARAVAN.AvatarWarfare.Weapons.Pistols;
using DRARAVAN.AvatarWarfare.Weapons.Particles;
using DRARAVAN.AvatarWarfare.Weapons.OtherShotgun;
using DRARAVAN.AvatarWarfare.Weapons.MP5;
using DRARAVAN.AvatarWarfare.Weapons.GaussRifle;
using DRARAVAN.AvatarWarfare.Weapons.Destroyer;
using DRARAVAN.AvatarWarfare.Weapons.M4A1;
using DRARAVAN.AvatarWarfare.Weapons.Bazooka;
using DRARAVAN.Timers;

namespace DRARAVAN.AvatarWarfare.UI
{
    class EquipScreenGroup : ScreenGroup
    {
        private Avatar Avatar;

        AvatarWarfareGame _game;

        Entity RightHand;
        Entity LeftHand;
        /// <summary>
        /// Replaced on every gun swap; Update forces its emissive color to green each frame.
        /// </summary>
        GunEntity gunInHand
            ;
        EquipScreen equipScreen;

        /// <summary>
        /// The gun being put away during a swap; its take-out clip is played in reverse.
        /// </summary>
        GunClass PreviousGun;
        GunClass CurrentGun;

        /// <summary>
        /// These flags are requests set by timers and the menu. The state machine acts on them only
        /// when currentAnimState allows.
        /// </summary>
        bool Shouldering = false;
        bool Reloading = false;
        bool SwitchGuns = false;

        bool _isMoveing = false;

        /// <summary>
        /// The selection seen on the last Update; any change restarts the dwell timer.
        /// </summary>
        int PreviousSelection = 0;

        bool usingAnimationPlaying = false;

        bool PlayGrenadeAnim = false;

        /// <summary>
        /// Reloading, Dropping, Raising, Shouldering and UnShouldering are in-between states that
        /// last until the slot 2 clip finishes.
        /// </summary>
        AnimationState currentAnimState = AnimationState.Unshouldered;

        /// <summary>
        /// Allows one grenade per dwell; it is cleared when the selection changes.
        /// </summary>
        bool GrenadeThrown = false;

        enum AnimationState
        {
            Unshouldered,
            Shouldering,
            UnShouldering,
            Shouldered,
            Reloading,
            Raising,
            Dropping,
        }

        /// <summary>
        /// One-second dwell before a selection takes effect. The constructor runs it out in advance
        /// so the first frames are not held back.
        /// </summary>
        OneShotTimer SwitchGunTimer = new OneShotTimer(TimeSpan.FromSeconds(1));
        OneShotTimer PlayerMovingTimer;
        OneShotTimer ShoulderTimer;
        OneShotTimer NextReloadTimer;

        /// <summary>
        /// How many times the reload clip plays in one reload: a Shotgun's RoundsInClip, otherwise
        /// 1.
        /// </summary>
        int ReloadsLeft = 1;

        /// <summary>
        /// True only once fully shouldered, not while the shoulder clip is still playing either
        /// way.
        /// </summary>
        public bool ShoulderedAnimationPlaying
        {
            get
            {
                return currentAnimState == AnimationState.Shouldered;
            }
        }

        Random rand = new Random();

        public EquipScreenGroup(AvatarWarfareGame game) : base(false)
        {
            _game = game;
            SwitchGunTimer.Update(TimeSpan.FromSeconds(1));

            equipScreen = new EquipScreen(game);
            this.PushScreen(equipScreen);
            CurrentGun = game.GameScreen.HUD.PlayersGuns[1];

            SceneScreen sceneScreen = new SceneScreen(false, true);
            this.PushScreen(sceneScreen);
            Scene scene = new Scene();
            

            Avatar = new Avatar(_game._myAvatarDescription);

            // Turns the avatar 35 degrees about Down. The camera at (0, 1.25, -2) looks at a point
            // 0.75 above the avatar's origin.
            Avatar.LocalRotation = Quaternion.CreateFromAxisAngle(Vector3.Down, Angle.FromDegrees(35.0f).Radians);
            Entity lookAtEntity = new Entity();
            Avatar.Children.Add(lookAtEntity);
            lookAtEntity.LocalPosition = new Vector3(0, .75f, 0);

            scene.Children.Add(Avatar);

            LookAtCamera camera = new LookAtCamera();
            

            scene.Children.Add(camera);
            camera.LookAtEntity = lookAtEntity;

            camera.LocalPosition = new Vector3(0, 1.25f, -2);

            CameraView cameraView = new CameraView(null, camera);
            sceneScreen.Views.Add(cameraView);

            sceneScreen.Scenes.Add(scene);

            // Random.Next excludes its upper bound, so each timer first fires after 5 to 14 whole
            // seconds.
            PlayerMovingTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(5, 15)));
            ShoulderTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(5, 15)));
            NextReloadTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(5, 15)));
            // Slot 0 carries the stand or walk clip, slot 4 the idle head and slot 2 the
            // gun-holding upper body.
            Avatar.Animations.Play("Stand", 0, TimeSpan.Zero);
            Avatar.Animations.Play("IdleHead", 4, TimeSpan.Zero);

            RightHand = Avatar.GetAvatarPart(AvatarBone.SpecialRight);
            LeftHand = Avatar.GetAvatarPart(AvatarBone.SpecialLeft);

            // Empties the hand first so only the new gun entity is attached.
            RightHand.Children.Clear();

            gunInHand = CurrentGun.CreateEntity(false);
            RightHand.Children.Add(gunInHand);


            Avatar.Animations.Play(CurrentGun.UpperIdle(false), 2, TimeSpan.Zero);
        }

        /// <summary>
        /// Called each time a reload clip finishes. Reloading stays true while reloads remain, so a
        /// Shotgun with RoundsInClip 6 plays the clip six times and other guns play it once.
        /// </summary>
        private void FinishReload()
        {
            --ReloadsLeft;
            Reloading = ReloadsLeft > 0;
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            // The avatar is shown only while this group is the UI group's current screen.
            if(_game.GameScreen._uiGroup.CurrentScreen is EquipScreenGroup)
                Avatar.Visible = true;
            else
                Avatar.Visible = false;

            gunInHand.EmissiveColor = Color.Green;

            PlayerMovingTimer.Update(gameTime.ElapsedGameTime);
            ShoulderTimer.Update(gameTime.ElapsedGameTime);
            NextReloadTimer.Update(gameTime.ElapsedGameTime);

            // A reload is skipped during a gun swap; either way the next check comes 10 to 19
            // seconds later.
            if (NextReloadTimer.Expired)
            {
                if (!SwitchGuns)
                {
                    Reloading = true;
                    ReloadsLeft = (CurrentGun is Shotgun ? CurrentGun.RoundsInClip : 1);
                }
                NextReloadTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(10, 20)));
            }

            // Toggles shouldering: held for 3 to 6 seconds, down for 5 to 14. If a reload or swap
            // blocks raising, the timer stays expired and the check retries each frame.
            if (ShoulderTimer.Expired)
            {
                if (Shouldering)
                {
                    Shouldering = false;
                    ShoulderTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(5, 15)));
                }
                else if (!Reloading && !SwitchGuns)
                {
                    Shouldering = true;
                    ShoulderTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(3, 7)));
                }
            }
            
            if(PlayerMovingTimer.Expired)
            {
                _isMoveing = !_isMoveing;

                PlayerMovingTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(5, 15)));
            }

            // The selection must stay unchanged for a full second before a swap or throw happens.
            if (PreviousSelection != equipScreen.selectedIndex)
            {
                SwitchGunTimer.Reset();
                GrenadeThrown = false;
            }
            else
                SwitchGunTimer.Update(gameTime.ElapsedGameTime);

            PreviousSelection = equipScreen.selectedIndex;

            // Indexes 2 and 3 are the lethal and tactical grenades. GrenadeThrown is set even when
            // a swap, reload or running throw blocks the throw, so that selection does not throw
            // until it changes.
            if (equipScreen.selectedIndex == 2 || equipScreen.selectedIndex == 3)
            {
                if (SwitchGunTimer.Expired && !GrenadeThrown)
                {
                    GrenadeThrown = true;

                    if (!SwitchGuns && !Reloading && !PlayGrenadeAnim)
                    {
                        PlayGrenadeAnim = true;

                        Grenade grenade = Grenade.Create(_game.LocalPlayer, equipScreen.selectedIndex == 2 ? _game.PlayerStats.LethalGrenade : _game.PlayerStats.TacticalGrenade);

                        grenade.InHand = true;
                        LeftHand.Children.Add(grenade);
                        // The grenade rides in the left hand with zero velocity until the throw
                        // clip ends.
                        grenade.GrenadePhysics.LocalVelocity = Vector3.Zero;
                    }
                }
            }

            // Index 0 maps to PlayersGuns[1] and index 1 to PlayersGuns[0]. A swap waits until no
            // reload is pending and drops any shouldering.
            if(equipScreen.selectedIndex == 0)
            {
                if (SwitchGunTimer.Expired && !Reloading && CurrentGun != _game.GameScreen.HUD.PlayersGuns[1])
                {
                    PreviousGun = CurrentGun;
                    CurrentGun = _game.GameScreen.HUD.PlayersGuns[1];
                    Shouldering = false;
                    SwitchGuns = true;
                }
            }
            else if(equipScreen.selectedIndex == 1)
            {
                if (SwitchGunTimer.Expired && !Reloading && CurrentGun != _game.GameScreen.HUD.PlayersGuns[0])
                {
                    PreviousGun = CurrentGun;
                    CurrentGun = _game.GameScreen.HUD.PlayersGuns[0];
                    Shouldering = false;
                    SwitchGuns = true;
                }
            }



            // Looping is turned off every frame so the throw clip can finish. When a finished clip
            // is the throw, the grenade is removed and Grenade_Reset plays in slot 6. That clip is
            // cleared on its own finish because PlayGrenadeAnim is then false.
            if (PlayGrenadeAnim && Avatar.Animations[6] == null)
            {
                Avatar.Animations.Play("Grenade_Throw", 6, TimeSpan.Zero);
            }
            else if (Avatar.Animations[6] != null)
            {
                Avatar.Animations[6].Looping = false;
                if (Avatar.Animations[6].Finished)
                {
                    Avatar.Animations.ClearAnimation(6, TimeSpan.Zero);
                    if (PlayGrenadeAnim)
                    {
                        LeftHand.Children.Clear();
                        Avatar.Animations.Play("Grenade_Reset", 6, TimeSpan.Zero);
                        PlayGrenadeAnim = false;
                    }
                }
            }

            // Returning to Unshouldered before FinishReload lets the Reloading branch below start
            // the next reload clip in this same Update.
            if (currentAnimState == AnimationState.Reloading && Avatar.Animations[2].Finished)
            {
                currentAnimState = AnimationState.Unshouldered;
                FinishReload();
            }

            if (Reloading)
            {
                // A reload clip starts only from Unshouldered and only if the gun has a reload
                // animation, blending in over 0.25 seconds.
                if (currentAnimState == AnimationState.Unshouldered &&
                    !usingAnimationPlaying &&
                    null != CurrentGun._reloadAnimation)
                {
                    currentAnimState = AnimationState.Reloading;
                    AnimationPlayer player = Avatar.Animations.Play(CurrentGun._reloadAnimation, 2, TimeSpan.FromSeconds(.25));
                    float time = (float)CurrentGun.ReloadTime.TotalSeconds;
                    if (_game.LocalPlayer.Perk == Perks.SleightOfHand)
                        time /= 2;
                    // Speed scales the clip to last exactly the reload time; e.g. a 2 s clip with
                    // a 1 s reload plays at 2x, and SleightOfHand halves the time to 4x.
                    player.Speed = (float)(player.Duration.TotalSeconds / time);
                }
            }
            else
            {
                if (currentAnimState == AnimationState.Reloading)
                {
                    currentAnimState = AnimationState.Unshouldered;
                }
            }

            // A swap first plays the old gun's take-out clip reversed over DropTime. It then
            // attaches the new gun and plays its take-out clip over RaiseTime, and finally clears
            // SwitchGuns. A shouldered gun is unshouldered first, since the swap request cleared
            // Shouldering.
            if (SwitchGuns)
            {
                
                if (currentAnimState == AnimationState.Reloading)
                {
                    currentAnimState = AnimationState.Dropping;
                    AnimationPlayer player = Avatar.Animations.Play(PreviousGun._takeOutAnimation, 2, TimeSpan.FromSeconds(.25));
                    player.Reversed = true;
                    float time = (float)PreviousGun.DropTime.TotalSeconds;
                    // For example, a 1.5 s clip with a 0.5 s DropTime plays backwards at 3x.
                    player.Speed = (float)(player.Duration.TotalSeconds / time);
                }
                else if (currentAnimState == AnimationState.Unshouldered && !usingAnimationPlaying)
                {
                    currentAnimState = AnimationState.Dropping;
                    AnimationPlayer player = Avatar.Animations.Play(PreviousGun._takeOutAnimation, 2, TimeSpan.FromSeconds(.25));
                    player.Reversed = true;
                    float time = (float)PreviousGun.DropTime.TotalSeconds;
                    player.Speed = (float)(player.Duration.TotalSeconds / time);
                }
                else if (currentAnimState == AnimationState.Dropping && Avatar.Animations[2].Finished)
                {
                    RightHand.Children.Clear();
                    gunInHand = CurrentGun.CreateEntity(false);
                    RightHand.Children.Add(gunInHand);
                    currentAnimState = AnimationState.Raising;
                    AnimationPlayer player = Avatar.Animations.Play(CurrentGun._takeOutAnimation, 2, TimeSpan.FromSeconds(.25));
                    float time = (float)CurrentGun.RaiseTime.TotalSeconds;
                    player.Speed = (float)(player.Duration.TotalSeconds / time);
                }
                else if (currentAnimState == AnimationState.Raising && Avatar.Animations[2].Finished)
                {
                    currentAnimState = AnimationState.Unshouldered;
                    SwitchGuns = false;
                }
            }
            
            // QuickDraw halves ShoulderTime, doubling the clip speed; a 1 s clip over 0.5 s plays
            // at 2x, and 4x with QuickDraw.
            if(Shouldering && currentAnimState == AnimationState.Unshouldered)
            {
                currentAnimState = AnimationState.Shouldering;
                AnimationPlayer player = Avatar.Animations.Play(CurrentGun._shoulderAnimation, 2, TimeSpan.FromSeconds(.25));
                float time = (float)CurrentGun.ShoulderTime.TotalSeconds;
                if (_game.LocalPlayer.Perk == Perks.QuickDraw)
                    time /= 2;
                player.Speed = (float)(player.Duration.TotalSeconds / time);
            }

            // Unshouldering plays the same shoulder clip reversed, at the same speed rule.
            if(!Shouldering && currentAnimState == AnimationState.Shouldered)
            {
                currentAnimState = AnimationState.UnShouldering;
                AnimationPlayer player = Avatar.Animations.Play(CurrentGun._shoulderAnimation, 2, TimeSpan.FromSeconds(.25));
                player.Reversed = true;
                float time = (float)CurrentGun.ShoulderTime.TotalSeconds;
                if (_game.LocalPlayer.Perk == Perks.QuickDraw)
                    time /= 2;
                player.Speed = (float)(player.Duration.TotalSeconds / time);
            }

            if (currentAnimState == AnimationState.Shouldering && Avatar.Animations[2].Finished)
            {
                currentAnimState = AnimationState.Shouldered;
            }

            if (currentAnimState == AnimationState.UnShouldering && Avatar.Animations[2].Finished)
            {
                currentAnimState = AnimationState.Unshouldered;
            }

            // While resting in Unshouldered or Shouldered, the walk or idle upper clip for the gun
            // is started only when its name differs, so a running clip is not restarted each
            // frame.
            if (!Reloading)
            {
                if (currentAnimState == AnimationState.Unshouldered || currentAnimState == AnimationState.Shouldered)
                {
                    if (_isMoveing)
                    {
                        if (Avatar.Animations[2] == null || Avatar.Animations[2].Name != CurrentGun.UpperWalk(Shouldering))
                        {
                            Avatar.Animations.Play((CurrentGun.UpperWalk(Shouldering)), 2, TimeSpan.Zero);
                        }
                    }
                    else
                    {
                        if (Avatar.Animations[2] == null || Avatar.Animations[2].Name != CurrentGun.UpperIdle(Shouldering))
                        {
                            Avatar.Animations.Play((CurrentGun.UpperIdle(Shouldering)), 2, TimeSpan.Zero);
                        }
                    }
                }
            }

            // The lower body switches between Walk and Stand with a 0.25 s blend, again only when
            // the name changes.
            if (_isMoveing)
            {
                if (Avatar.Animations[0] == null || Avatar.Animations[0].Name != "Walk")
                {
                    Avatar.Animations.Play("Walk", 0, TimeSpan.FromSeconds(.25));
                }
            }
            else
            {
                if (Avatar.Animations[0] == null || Avatar.Animations[0].Name != "Stand")
                {
                    Avatar.Animations.Play("Stand", 0, TimeSpan.FromSeconds(.25));
                }
            }

            // The base update runs last, after the animation choices for this frame.
            base.Update(game, gameTime);
        }

    }
}
