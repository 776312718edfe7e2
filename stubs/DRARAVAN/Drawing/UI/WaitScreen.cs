// Stand-in for the absent DRARAVAN engine's WaitScreen: shows a message while work runs on a worker thread, then runs the continuation on the game thread.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.Drawing.UI
{
    /// <summary>
    /// A screen that dims what is below it, shows a message and takes the input while its work
    /// runs off the game thread.
    /// </summary>
    public class WaitScreen : Screen
    {
        private static readonly Queue<WaitScreen> _done = new Queue<WaitScreen>();
        private static SpriteFont _font;

        private readonly string _message;
        private readonly Action _completed;
        private Exception _error;

        private WaitScreen(string message, Action completed)
            : base(true, true)
        {
            _message = message;
            _completed = completed;
        }

        /// <summary>
        /// Pushes a wait screen showing message on group and runs work on a worker thread. When
        /// the work is done the wait screen is taken off (wherever it is by then) and completed
        /// (may be null) runs on the game thread. An exception of the work is thrown again there.
        /// </summary>
        public static void DoWait(ScreenGroup group, string message, Action work, Action completed)
        {
            WaitScreen screen = new WaitScreen(message, completed);
            group.PushScreen(screen);
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    screen._error = e;
                }
                lock (_done)
                {
                    _done.Enqueue(screen);
                }
            });
        }

        /// <summary>
        /// Run by the root screen group on the game thread every frame.
        /// </summary>
        internal static void FinishCompleted()
        {
            while (true)
            {
                WaitScreen screen;
                lock (_done)
                {
                    if (_done.Count == 0)
                    {
                        return;
                    }
                    screen = _done.Dequeue();
                }

                screen.PopMe();
                if (screen._error != null)
                {
                    ExceptionDispatchInfo.Capture(screen._error).Throw();
                }
                if (screen._completed != null)
                {
                    screen._completed();
                }
            }
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            DRARAVANGame game = DRARAVANGame.Instance;
            if (_font == null)
            {
                _font = game.Content.Load<SpriteFont>(@"Font\SmallFont");
            }

            Vector2 size = _font.MeasureString(_message);
            Rectangle safe = device.Viewport.TitleSafeArea;
            Vector2 position = new Vector2((int)(safe.Center.X - size.X / 2), (int)(safe.Center.Y - size.Y / 2));

            spriteBatch.Begin();
            spriteBatch.Draw(game.DummyTexture, device.Viewport.Bounds, new Color(0, 0, 0, 160));
            DrawingTools.DrawOutlinedText(spriteBatch, _font, _message, position, Color.White, Color.Black, 1);
            spriteBatch.End();

            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
