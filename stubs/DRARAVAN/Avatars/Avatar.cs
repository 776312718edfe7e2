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
    /// takes the lighting from the scene.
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
        private AvatarExpression _expression;
        private ModelEntity _proxyModelEntity;
        private Vector3 _ambientLightColor;
        private Vector3 _lightColor;
        private Vector3 _lightDirection = Vector3.Down;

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
        public AvatarExpression Expression
        {
            get { return _expression; }
            set { _expression = value; }
        }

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

        /// <summary>
        /// Stores the lighting the renderer draws with (called by the lighting manager).
        /// </summary>
        internal void SetLighting(Vector3 ambientLightColor, Vector3 lightColor, Vector3 lightDirection)
        {
            _ambientLightColor = ambientLightColor;
            _lightColor = lightColor;
            _lightDirection = lightDirection;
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
        /// Hands the renderer the avatar's transform and pose (the renderer stand-in draws
        /// nothing), then draws the children.
        /// </summary>
        public override void Draw(GraphicsDevice device, GameTime gameTime, Matrix view, Matrix projection)
        {
            AvatarRenderer renderer = _renderer;
            if (renderer != null)
            {
                renderer.World = LocalToWorld;
                renderer.View = view;
                renderer.Projection = projection;
                renderer.Draw(renderer.BindPose, _expression);
            }
            base.Draw(device, gameTime, view, projection);
        }

        /// <summary>
        /// Where a bone sits on a standing avatar, worked out from the bone's name: hands (and
        /// fingers, wrists and the prop bones) in front of the chest, right on +X; collars and
        /// shoulders at shoulder height; neck and head above them; the back along the spine; any
        /// other bone at the feet.
        /// </summary>
        private static Vector3 StandingBonePosition(AvatarBone bone)
        {
            string name = bone.ToString();
            float side = name.Contains("Right") ? 1 : name.Contains("Left") ? -1 : 0;
            if (name.Contains("Hand") || name.Contains("Finger") || name.Contains("Wrist") || name.Contains("Special"))
            {
                return new Vector3(side * 0.17f, StandingHeight * 0.76f, -0.4f);
            }
            if (name.Contains("Collar") || name.Contains("Shoulder"))
            {
                return new Vector3(side * 0.12f, StandingHeight * 0.82f, 0);
            }
            if (name.Contains("Head"))
            {
                return new Vector3(0, StandingHeight * 0.9f, 0);
            }
            if (name.Contains("Neck"))
            {
                return new Vector3(0, StandingHeight * 0.85f, 0);
            }
            if (name == "BackUpper")
            {
                return new Vector3(0, StandingHeight * 0.72f, 0);
            }
            if (name == "BackLower")
            {
                return new Vector3(0, StandingHeight * 0.55f, 0);
            }
            return Vector3.Zero;
        }
    }
}
