/*
 * Spawns a short teleport flash at a world position. The constructor plays the "Teleport" sound at
 * that position and attaches a stretched distortion bubble as a child. Each Update ramps the
 * bubble's distortion strength up and back down over a 0.5-second one-shot timer, then the entity
 * removes itself from its parent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Timers;
using DRARAVAN.Drawing.Effects;



namespace DRARAVAN.AvatarWarfare
{
    public class TeleportEffect : Entity
    {
        private TeleportBubble _bubble;
        private OneShotTimer _lifetime;

        public TeleportEffect(Vector3 Position)
        {
            AudioEmitter emitter = new AudioEmitter();
            emitter.Position = Position;
            SoundManager.Instance.PlayInstance("Teleport", emitter);

            _bubble = new TeleportBubble();
            _bubble.LocalScale = new Vector3(1f, 2.0f, 1f);
            _bubble.LocalPosition = new Vector3(0, 1, 0);
            LocalPosition = Position;
            Children.Add(_bubble);
            _lifetime = new OneShotTimer(TimeSpan.FromSeconds(0.5));
        }

        public override void Update(DRARAVANGame game, GameTime gameTime)
        {
            // Triangle ramp from the timer. 1 - |2p - 1| is 0 at p = 0, peaks at 1 when p = 0.5
            // and returns to 0 at p = 1. For p = 0.25 it gives 1 - |0.5 - 1| = 0.5. The percentage
            // is read before this frame's timer update, so the value trails the timer by one
            // frame.
            _bubble.EffectBlender = 1f -  Math.Abs((_lifetime.PercentComplete * 2f) - 1);
            _lifetime.Update(gameTime.ElapsedGameTime);

            if (_lifetime.Expired)
            {
                RemoveFromParent();
            }

            base.Update(game, gameTime);
        }

        private class TeleportBubble : ModelEntity, IScreenDistortion
        {
            public float EffectBlender;

            public Texture2D ScreenBackground { get; set; }

            private static Model _sphere;

            /// <summary>
            /// Loads the bubble model once for every instance, on first use of the type. The game's
            /// content manager must already be available at that point.
            /// </summary>
            static TeleportBubble()
            {
                _sphere = AvatarWarfareGame.Instance.Content.Load<Model>("TeleportBubble");
            }

            public TeleportBubble()
                : base(_sphere)
            {
                RasterizerState = RasterizerState.CullNone;
            }

            protected override bool SetEffectParams(ModelMesh mesh, Effect effect, GameTime gameTime, Matrix world, Matrix view, Matrix projection)
            {
                // Every mesh effect must be a DRARAVANEffect exposing a DistortionScale parameter.
                DRARAVANEffect draravanEffect = (DRARAVANEffect)effect;

                draravanEffect.Parameters["DistortionScale"].SetValue(EffectBlender);
                draravanEffect.ReflectionMap = AvatarWarfareGame.Instance.GameScreen.WorldEnvMap;

                return base.SetEffectParams(mesh, effect, gameTime, world, view, projection);
            }
        }
    }
}
