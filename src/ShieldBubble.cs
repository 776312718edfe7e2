using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Audio;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Effects;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// The Shield killstreak's bubble around its owner: a see-through sphere in the team colour
    /// that reflects the world around it, with a looping hum while it is up. Player creates it on
    /// first use and reads ShowShield as Player.Shielded.
    /// </summary>
    public class ShieldBubble : Entity
    {
        private const string ShieldSound = "Shield";

        private static Model _sphereModel;

        private readonly Player _owner;
        private readonly BubbleModel _bubble;
        private SoundCue3D _soundCue;
        private bool _showShield;

        /// <summary>
        /// Hidden until ShowShield is set.
        /// </summary>
        public ShieldBubble(AvatarWarfareGame game, Texture2D envMap, Player owner)
        {
            if (_sphereModel == null)
            {
                _sphereModel = game.Content.Load<Model>("TeleportBubble");
            }

            _owner = owner;
            _bubble = new BubbleModel(_sphereModel, envMap);
            _bubble.DrawPriority = (int)DrawPriorities.Shield;
            Children.Add(_bubble);

            Visible = false;
        }

        /// <summary>
        /// The bubble's tint: green for the local player's team, red for the others.
        /// </summary>
        public Color ShieldColor
        {
            set
            {
                _bubble.ShieldColor = value;
                _bubble.EntityColor = value;
            }
        }

        /// <summary>
        /// Puts the bubble up (shown, hum playing at the owner) or takes it down.
        /// </summary>
        public bool ShowShield
        {
            get { return _showShield; }
            set
            {
                if (value == _showShield)
                {
                    return;
                }
                _showShield = value;
                Visible = value;

                if (value)
                {
                    _soundCue = SoundManager.Instance.PlayInstance(ShieldSound, _owner.SoundEmitter);
                }
                else
                {
                    StopSound();
                }
            }
        }

        /// <summary>
        /// Silences the hum (the owner left, or the shield went down).
        /// </summary>
        public void StopSound()
        {
            if (_soundCue != null && _soundCue.IsPlaying)
            {
                _soundCue.Stop(AudioStopOptions.Immediate);
            }
            _soundCue = null;
        }

        /// <summary>
        /// The sphere itself, drawn from both sides with additive blending over the world and
        /// given the world's environment map to reflect.
        /// </summary>
        private class BubbleModel : ModelEntity
        {
            private readonly Texture2D _envMap;

            public Color ShieldColor;

            public BubbleModel(Model model, Texture2D envMap)
                : base(model)
            {
                _envMap = envMap;
                BlendState = BlendState.Additive;
                DepthStencilState = DepthStencilState.DepthRead;
                RasterizerState = RasterizerState.CullNone;
            }

            protected override bool SetEffectParams(ModelMesh mesh, Effect effect, GameTime gameTime, Matrix world, Matrix view, Matrix projection)
            {
                DRARAVANEffect draravanEffect = effect as DRARAVANEffect;
                if (draravanEffect != null)
                {
                    draravanEffect.ReflectionMap = _envMap;
                    draravanEffect.EmissiveColor = ShieldColor;
                }
                return base.SetEffectParams(mesh, effect, gameTime, world, view, projection);
            }
        }
    }
}
