using System;
using DRARAVAN.Avatars;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.Drawing.Models;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



#if ((!XBOX) && (!XBOX_SIGNIN))
using Microsoft.Xna.Framework.Input;
#endif

using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Timers;
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Input;
using DRARAVAN.Drawing.Particles;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    public class RocketLauncher : GunClass
    {
        // fields
        private static Model RPGGrenadeModel;
        private static readonly Vector3 cBarrelTipOffset;
        private static readonly Vector3 cBarrelTipScale;

        // constructor
        static RocketLauncher()
        {
            cBarrelTipOffset = new Vector3(0.01f, -0.005f, 0.01f);
            cBarrelTipScale = new Vector3(0.65f);
            RPGGrenadeModel = AvatarWarfareGame.Instance.Content.Load<Model>(@"Weapons\RPG\RPGGrenade");
        }

        // constructor
        public RocketLauncher(GunID gunID, String assetFolder)
            : base(assetFolder)
        {
            ID = gunID;
            Automatic = false;
            switch (ID)
            {
                case GunID.RPG:
                    this.GunName = "RPG-7";
                    this.GunAbbrv = "RPG";
                    this.GunDefinition = "Fired Projectile Grenade";
                    sprite = AvatarWarfareGame.Instance._dxtIconSprites["RPG"];
                    HUDsprite = AvatarWarfareGame.Instance._uiSprites["RPGHUD"];
                    FireRateTimer = new OneShotTimer(TimeSpan.FromMinutes(1 / 60.0));
                    ReloadTime = TimeSpan.FromSeconds(2.5f);
                    RaiseTime = TimeSpan.FromSeconds(1.15f);
                    DropTime = TimeSpan.FromSeconds(0.85f);
                    ShoulderTime = TimeSpan.FromSeconds(0.15f);
                    RoundsPerReload = ClipCapacity = 1;
                    this.ReserveCapacity = 10;
                    ProjectileSpeed = 225;
                    DamageAmount = 1.0F;
                    ShoulderMagnification = 1.0F;
                    ShoulderedMinAccuracy = Angle.FromDegrees(0.375f);
                    ShoulderedMaxAccuracy = Angle.FromDegrees(1f);
                    MinInnaccuracy = Angle.FromDegrees(0.375f);
                    MaxInnaccuracy = Angle.FromDegrees(1f);
                    Recoil = Angle.FromDegrees(10);
                    _shootCue = "RPGLaunch";
                    _reloadSound = "ShotGunReload";
                    break;
            }

            RoundsInClip = ClipCapacity;
        }

        public override GunEntity CreateEntity(bool useEnvMap)
        {  
            GunEntity ge = base.CreateEntity(useEnvMap);

            if (RoundsInClip > 0)
            {
                // figure out grenade offset
                Vector3 grenadePos;
                Vector3 grenadeDir;

                ModelBone grenadeBone = Model.Bones["BarrelTip"];
                if (grenadeBone != null)
                {
                    grenadePos = Vector3.Transform(cBarrelTipOffset, grenadeBone.Transform);
                    grenadeDir = Vector3.Normalize(grenadeBone.Transform.Left);
                }
                else
                {
                    grenadePos = new Vector3(0, 0, -0.5f);
                    grenadeDir = Vector3.Forward;
                }
            
                ModelEntity grenade = new ModelEntity(RPGGrenadeModel);
                ge.Children.Add(grenade);
                grenade.LocalToParent = MathTools.CreateWorld(grenadePos, grenadeDir);
                grenade.LocalScale = cBarrelTipScale;
            }

            return ge;
        }

        public override void Shoot(InGameHUD hud)
        {
            Matrix world = hud.LocalPlayer.FPSCamera.LocalToWorld;

            FireRocketMessage.Send((LocalNetworkGamer)hud.LocalPlayer.Gamer, world);

            hud.LocalPlayer.Equip(this);

            base.Shoot(hud);
        }

        public override bool Reload()
        {
            bool reloaded = base.Reload();

            if (RoundsInClip > 0)
            {
                AvatarWarfareGame.Instance.LocalPlayer.Equip(this);
            }

            return reloaded;
        }
    }
}
