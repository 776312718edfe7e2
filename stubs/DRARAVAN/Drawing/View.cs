// Stand-in for the absent DRARAVAN engine's View (and FilterCallback<T>): a render pass into a render target or the back buffer.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.UI;

namespace DRARAVAN.Drawing
{
    /// <summary>
    /// Says whether an item takes part (true) or is left out (false).
    /// </summary>
    public delegate bool FilterCallback<T>(T item);

    /// <summary>
    /// Draws into its render target (null = the back buffer), then raises AfterDraw with that
    /// target still set. A SceneScreen draws its views in the order they were added.
    /// </summary>
    /// <remarks>
    /// Clearing: the depth buffer is always cleared. The colour is cleared to BackgroundColor when
    /// one was set, and otherwise (to black) only by the first view drawing into a render target in
    /// a frame, so later views into the same target, and views onto the back buffer, draw over what
    /// is already there.
    /// </remarks>
    public class View
    {
        private static TimeSpan _frameTime = TimeSpan.MinValue;
        private static readonly HashSet<RenderTarget2D> _targetsDrawn = new HashSet<RenderTarget2D>();

        private readonly RenderTarget2D _target;
        private Color? _backgroundColor;

        public View(RenderTarget2D target)
        {
            _target = target;
            Enabled = true;
        }

        /// <summary>
        /// Raised after the view has drawn, with its target still set.
        /// </summary>
        public event EventHandler<DrawEventArgs> AfterDraw;

        /// <summary>
        /// The colour the target is cleared to before drawing.
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColor ?? Color.Black; }
            set { _backgroundColor = value; }
        }

        /// <summary>
        /// A disabled view draws nothing.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Sets the target, clears it, draws the view's content, raises AfterDraw and goes back to
        /// the back buffer.
        /// </summary>
        public virtual void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (!Enabled)
            {
                return;
            }

            if (gameTime.TotalGameTime != _frameTime)
            {
                _frameTime = gameTime.TotalGameTime;
                _targetsDrawn.Clear();
            }

            device.SetRenderTarget(_target);

            bool firstIntoTarget = _target != null && _targetsDrawn.Add(_target);
            if (_backgroundColor.HasValue || firstIntoTarget)
            {
                device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, BackgroundColor, 1f, 0);
            }
            else
            {
                device.Clear(ClearOptions.DepthBuffer | ClearOptions.Stencil, BackgroundColor, 1f, 0);
            }

            DrawContent(device, spriteBatch, gameTime);

            EventHandler<DrawEventArgs> handler = AfterDraw;
            if (handler != null)
            {
                handler(this, new DrawEventArgs(device, gameTime));
            }

            device.SetRenderTarget(null);
        }

        /// <summary>
        /// What the view draws between clearing and AfterDraw (nothing for a plain view).
        /// </summary>
        internal virtual void DrawContent(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
        }
    }
}
