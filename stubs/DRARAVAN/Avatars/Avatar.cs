// Stand-in for the absent DRARAVAN engine's Avatar: an entity around the console avatar renderer, with animation channels, bone parts and an eye camera.
using System;
using System.Collections.Generic;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Avatars
{
    /// <summary>
    /// A console avatar in the scene graph. Its origin is at the feet and it faces -Z. The
    /// renderer stand-in has no skeleton, so the parts given by GetAvatarPart and the eye camera
    /// sit at fixed points of a standing avatar of AvatarHeight, holding its hands in front of the
    /// chest. Each update advances the animation channels and, when a LightingManager is set,
    /// has it light the avatar.
    /// </summary>
    public class Avatar : Entity
    {
        /// <summary>
        /// A view that checks the avatars given to it once their renderers have loaded: an avatar
        /// left without a description gets the default one. It draws nothing.
        /// </summary>
        public class AvatarVerifyView : DRARAVAN.Drawing.View
        {
            private readonly List<Avatar> _pending = new List<Avatar>();

            public AvatarVerifyView(GraphicsDevice device)
                : base((RenderTarget2D)null)
            {
            }

            /// <summary>
            /// Queues the avatar to be checked at the next draw after its renderer has loaded.
            /// </summary>
            public void VerifyAvatar(Avatar avatar)
            {
                if (!_pending.Contains(avatar))
                {
                    _pending.Add(avatar);
                }
            }

            /// <summary>
            /// Checks the queued avatars that have finished loading. Draws nothing and leaves the
            /// render target alone.
            /// </summary>
            public override void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
            {
                for (int i = _pending.Count - 1; i >= 0; i--)
                {
                    Avatar avatar = _pending[i];
                    AvatarRenderer renderer = avatar._renderer;
                    if (renderer != null && renderer.State == AvatarRendererState.Loading)
                    {
                        continue;
                    }
                    if (avatar.IsInvisible)
                    {
                        avatar.SetDescription(DefaultDescription);
                    }
                    _pending.RemoveAt(i);
                }
            }
        }

        private const float StandingHeight = 1.7f;

        private static readonly object _defaultLock = new object();
        private static AvatarDescription _defaultDescription;

        private readonly LayeredAnimationPlayer _animations = new LayeredAnimationPlayer();
        private readonly Dictionary<AvatarBone, Entity> _parts = new Dictionary<AvatarBone, Entity>();
        private readonly PerspectiveCamera _eyePointCamera = new PerspectiveCamera();
        private AvatarDescription _description;
        private AvatarRenderer _renderer;
        private ModelEntity _proxyModelEntity;

        /// <summary>
        /// An avatar of the given description (none yet when null).
        /// </summary>
        public Avatar(AvatarDescription description)
        {
            Setup();
            SetDescription(description);
        }

        /// <summary>
        /// An avatar of the gamer's profile; it stays Loading until the profile's description has
        /// been read.
        /// </summary>
        public Avatar(Gamer gamer)
        {
            Setup();
            AvatarDescription.BeginGetFromGamer(gamer, delegate(IAsyncResult result)
            {
                SetDescription(AvatarDescription.EndGetFromGamer(result));
            }, null);
        }

        /// <summary>
        /// An avatar of a random description, or of DefaultDescription.
        /// </summary>
        public Avatar(bool randomDescription)
        {
            Setup();
            SetDescription(randomDescription ? AvatarDescription.CreateRandom() : DefaultDescription);
        }

        private void Setup()
        {
            _eyePointCamera.LocalPosition = new Vector3(0, StandingHeight - 0.1f, -0.08f);
            Children.Add(_eyePointCamera);
        }

        /// <summary>
        /// Gets the description given to avatars that have none to show (one per run).
        /// </summary>
        public static AvatarDescription DefaultDescription
        {
            get
            {
                lock (_defaultLock)
                {
                    if (_defaultDescription == null)
                    {
                        _defaultDescription = AvatarDescription.CreateRandom();
                    }
                    return _defaultDescription;
                }
            }
        }

        /// <summary>
        /// Gets the avatar's animation channels (advanced by the avatar's update).
        /// </summary>
        public LayeredAnimationPlayer Animations
        {
            get { return _animations; }
        }

        /// <summary>
        /// Gets the renderer of the current description (null until there is one).
        /// </summary>
        public AvatarRenderer AvatarRenderer
        {
            get { return _renderer; }
        }

        /// <summary>
        /// Gets the renderer's state; Loading while there is no description yet.
        /// </summary>
        public AvatarRendererState AvatarState
        {
            get
            {
                AvatarRenderer renderer = _renderer;
                return renderer != null ? renderer.State : AvatarRendererState.Loading;
            }
        }

        /// <summary>
        /// Gets the standing height from the feet to the top of the head.
        /// </summary>
        public float AvatarHeight
        {
            get { return StandingHeight; }
        }

        /// <summary>
        /// Gets the camera at the avatar's eyes, looking where the avatar faces.
        /// </summary>
        public PerspectiveCamera EyePointCamera
        {
            get { return _eyePointCamera; }
        }

        /// <summary>
        /// Gets or sets the facial expression drawn.
        /// </summary>
        public AvatarExpression Expression { get; set; }

        /// <summary>
        /// Gets or sets whether the head is left out when drawing (first-person view).
        /// </summary>
        public bool HideHead { get; set; }

        /// <summary>
        /// True while the avatar has no description to show.
        /// </summary>
        public bool IsInvisible
        {
            get { return _description == null; }
        }

        /// <summary>
        /// Gets or sets the manager that lights the avatar from its scene; null leaves the
        /// lighting as it is.
        /// </summary>
        public AvatarSceneLightingManager LightingManager { get; set; }

        /// <summary>
        /// Gets or sets a model drawn as a child of the avatar (the cloak's distortion proxy);
        /// setting another or null detaches the previous one.
        /// </summary>
        public ModelEntity ProxyModelEntity
        {
            get { return _proxyModelEntity; }
            set
            {
                if (_proxyModelEntity == value)
                {
                    return;
                }
                if (_proxyModelEntity != null && _proxyModelEntity.Parent == this)
                {
                    _proxyModelEntity.RemoveFromParent();
                }
                _proxyModelEntity = value;
                if (value != null)
                {
                    if (value.Parent != null)
                    {
                        value.RemoveFromParent();
                    }
                    Children.Add(value);
                }
            }
        }

        /// <summary>
        /// Shows another description, with a new renderer for it.
        /// </summary>
        public void SetDescription(AvatarDescription description)
        {
            _description = description;
            _renderer = description != null ? new AvatarRenderer(description) : null;
        }

        /// <summary>
        /// The entity that follows the given bone; the same one on every call. Things attached to
        /// it (guns, grenades) sit at the bone.
        /// </summary>
        public Entity GetAvatarPart(AvatarBone bone)
        {
            Entity part;
            if (!_parts.TryGetValue(bone, out part))
            {
                part = new Entity();
                part.LocalPosition = StandingBonePosition(bone);
                Children.Add(part);
                _parts.Add(bone, part);
            }
            return part;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            _animations.Update(gameTime.ElapsedGameTime);
            if (LightingManager != null)
            {
                LightingManager.UpdateLighting(this);
            }
            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// Where a bone sits on a standing avatar: the hands (the right one on +X, with its
        /// fingers) in front of the chest, the collars at shoulder height, the neck above them,
        /// the back along the spine; any other bone at the feet.
        /// </summary>
        private static Vector3 StandingBonePosition(AvatarBone bone)
        {
            switch (bone)
            {
                case AvatarBone.HandRight:
                case AvatarBone.SpecialRight:
                case AvatarBone.RightIndexFinger1:
                    return new Vector3(0.17f, StandingHeight * 0.76f, -0.4f);
                case AvatarBone.SpecialLeft:
                    return new Vector3(-0.17f, StandingHeight * 0.76f, -0.4f);
                case AvatarBone.CollarRight:
                    return new Vector3(0.12f, StandingHeight * 0.82f, 0);
                case AvatarBone.CollarLeft:
                    return new Vector3(-0.12f, StandingHeight * 0.82f, 0);
                case AvatarBone.Neck:
                    return new Vector3(0, StandingHeight * 0.85f, 0);
                case AvatarBone.BackUpper:
                    return new Vector3(0, StandingHeight * 0.72f, 0);
                case AvatarBone.BackLower:
                    return new Vector3(0, StandingHeight * 0.55f, 0);
                default:
                    return Vector3.Zero;
            }
        }
    }
}
