#define ENABLEEMITTER

using System;
using DRARAVAN.Drawing;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DRARAVAN.Drawing.Lights;
using DRARAVAN.Drawing.Particles;
using DRARAVAN.Drawing.Animation;
using AvatarAnimation = Microsoft.Xna.Framework.GamerServices.AvatarAnimation;
using DRARAVAN.Drawing.Effects;
using DRARAVAN.Collections;

namespace DRARAVAN.AvatarWarfare.Weapons
{
    public class GunEntity : ModelEntity
    {
        Random rand = new Random();
        public Color EmissiveColor=Color.Magenta;

        static ParticleEffect _shotSmokeEffect;
        static Model _muzzleFlashModel;

        ModelEntity _muzzleFlash;
        static Texture2D _defaultReflectionMap;


        

        static GunEntity()
        {
            _shotSmokeEffect = AvatarWarfareGame.Instance.Content.Load<ParticleEffect>(@"ParticleEffects\ShootingSmoke");
            _muzzleFlashModel = AvatarWarfareGame.Instance.Content.Load<Model>(@"Weapons\MuzzleFlash");
            _defaultReflectionMap = AvatarWarfareGame.Instance.Content.Load<Texture2D>(@"Weapons\Reflection_0");
        }

        bool _useWorldEnv;
        ParticleEmitter _ShotSmokeEmitter;
        public Texture2D EnvironementMap;

        public GunEntity(Model gunModel, bool useWorldEnv)
            : base(gunModel)
        {
            _ShotSmokeEmitter = _shotSmokeEffect.CreateEmitter(AvatarWarfareGame.Instance);
            _ShotSmokeEmitter.LocalToParent = gunModel.Bones["BarrelTip"].Transform;
            _ShotSmokeEmitter.Emitting = false;
            Children.Add(_ShotSmokeEmitter);

            _useWorldEnv = useWorldEnv;
            
            _muzzleFlash = new ModelEntity(_muzzleFlashModel);
            _muzzleFlash.BlendState = BlendState.Additive;
            _muzzleFlash.DepthStencilState = DepthStencilState.DepthRead;
            _muzzleFlash.Visible = false;

            var pl = new PointLight() 
            { 
                FallOff = FallOffType.Linear, 
                InnerRadius = 0.25f,
                OuterRadius = 2.0f,
                LightColor = new Color(255, 255, 190)
            };

            _muzzleFlash.Children.Add(pl);

            this.Children.Add(_muzzleFlash);

            EnableDefaultLighting();
            
        }

        public bool EmitSmoke
        {
            get
            {
                return _ShotSmokeEmitter.Emitting;
            }

            set
            {
                _ShotSmokeEmitter.Emitting = value;
            }
        }

        public void ShowMuzzleFlash()
        {
            _muzzleFlash.Visible = true;
        }

        protected override bool SetEffectParams(ModelMesh mesh, Effect effect, GameTime gameTime, Matrix world, Matrix view, Matrix projection)
        {
            if (effect is DRARAVANEffect)
            {
                var draravan = (DRARAVANEffect)effect;
                
                if(EnvironementMap != null)
                    draravan.ReflectionMap = EnvironementMap;
                else if (_useWorldEnv && AvatarWarfareGame.Instance.GameScreen != null && AvatarWarfareGame.Instance.GameScreen.WorldEnvMap != null)
                    draravan.ReflectionMap = AvatarWarfareGame.Instance.GameScreen.WorldEnvMap;
                else
                    draravan.ReflectionMap = _defaultReflectionMap;

                draravan.EmissiveColor = EmissiveColor;
            }

            return base.SetEffectParams(mesh, effect, gameTime, world, view, projection);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
        }

        public override void OnAfterFrame()
        {
#if ENABLEEMITTER
            _muzzleFlash.LocalToParent = 
                    Matrix.CreateScale(0.75f + ((float)rand.NextDouble() / 2.0f)) *
                    Matrix.CreateFromQuaternion(Quaternion.CreateFromAxisAngle(Vector3.UnitZ, (float)rand.NextDouble() * (float)Math.PI * 2f)) * 
                    Skeleton["BarrelTip"].Transform;

            _muzzleFlash.Visible = false;
#endif
            base.OnAfterFrame();
        }
    }
}
