// Stand-in for the absent DRARAVAN engine's PostProcessView and BloomSettings: the off-screen frame is copied to the screen; bloom is kept but not applied.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// The last view of a scene screen: the other views render into OffScreenTarget and this view
    /// copies it to its own target (null = the back buffer). Bloom is not applied by this stand-in;
    /// the settings are only kept.
    /// </summary>
    public class PostProcessView : View
    {
        private readonly RenderTarget2D _offScreenTarget;

        public PostProcessView(DRARAVANGame game)
            : this(game, null)
        {
        }

        public PostProcessView(DRARAVANGame game, RenderTarget2D target)
            : base(target)
        {
            GraphicsDevice device = game.GraphicsDevice;
            PresentationParameters pp = device.PresentationParameters;
            _offScreenTarget = new RenderTarget2D(device, pp.BackBufferWidth, pp.BackBufferHeight, false,
                pp.BackBufferFormat, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
            BloomSettings = new BloomSettings(0.25f, 4f, 1.25f, 1f, 1f, 1f);
        }

        /// <summary>
        /// Where the scene is rendered before post-processing.
        /// </summary>
        public RenderTarget2D OffScreenTarget
        {
            get { return _offScreenTarget; }
        }

        /// <summary>
        /// The last frame rendered (the off-screen target).
        /// </summary>
        public Texture2D LastFrame
        {
            get { return _offScreenTarget; }
        }

        public BloomSettings BloomSettings { get; set; }

        internal override void DrawContent(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp,
                DepthStencilState.None, RasterizerState.CullNone);
            spriteBatch.Draw(_offScreenTarget, device.Viewport.Bounds, Color.White);
            spriteBatch.End();
        }
    }

    /// <summary>
    /// Bloom parameters. Of the blur and the intensities and saturations of bloom and base image
    /// given, only the bloom's threshold, intensity and saturation are kept: the game reads those.
    /// </summary>
    public class BloomSettings
    {
        public BloomSettings(float bloomThreshold, float blurAmount, float bloomIntensity,
            float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            BloomThreshold = bloomThreshold;
            BloomIntensity = bloomIntensity;
            BloomSaturation = bloomSaturation;
        }

        public float BloomThreshold { get; set; }

        public float BloomIntensity { get; set; }

        public float BloomSaturation { get; set; }

        /// <summary>
        /// New settings between a (amount 0) and b (amount 1).
        /// </summary>
        public static BloomSettings Lerp(BloomSettings a, BloomSettings b, float amount)
        {
            return new BloomSettings(
                MathHelper.Lerp(a.BloomThreshold, b.BloomThreshold, amount), 0,
                MathHelper.Lerp(a.BloomIntensity, b.BloomIntensity, amount), 0,
                MathHelper.Lerp(a.BloomSaturation, b.BloomSaturation, amount), 0);
        }
    }
}
