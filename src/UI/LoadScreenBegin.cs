/*
 * Shows one image stretched over the whole viewport until a one-shot timer expires, and exposes
 * Finished so the owning code can poll for the end and move on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Timers;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// Shows the load image for the given time; Finished is set once it has run out.
    /// </summary>
    public class LoadScreenBegin : Screen
    {
        Texture2D _image;
        OneShotTimer _timer;

        public bool Finished
        {
            get { return _timer.Expired; }
        }

        public LoadScreenBegin(Texture2D image, TimeSpan time)
            : base(false, false)
        {
            _image = image;
            _timer = new OneShotTimer(time);
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            // The timer advances only by elapsed game time while this screen is updated, so time
            // when it is not updated does not count toward the duration.
            _timer.Update(gameTime.ElapsedGameTime);
            base.OnUpdate(game, gameTime);
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(_image, device.Viewport.Bounds, Color.White);
            spriteBatch.End();
            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
