/*
 * Plays a typewriter-style mission briefing on a black screen. Three fixed lines are revealed one
 * character at a time, with a beep per character, and each line starts only after the previous one
 * is complete and a two-second pause has passed. OnUpdate advances the per-line character counts,
 * and OnDraw draws each line's revealed prefix at the bottom of the title-safe area. Once the last
 * line has been complete for 2.8 seconds, Finished is set to true.
 */
using System;
using System.Linq;
using System.Text;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using DRARAVAN.Timers;
using Microsoft.Xna.Framework.Audio;
using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare.UI
{
    public class IntroScreen : Screen
    {
        AvatarWarfareGame _game;
        string msg1 = "Time: 2300 Zulu hours";
        string msg2 = "Location: Pacific Northwest, Region 8";
        string msg3 = "Mission: Secure the area known as The Lost Subdivision";

        public SpriteFont _largeFont;

        /// <summary>
        /// OnUpdate advances this timer only after line one is fully typed, so it sets the pause
        /// before line two begins.
        /// </summary>
        OneShotTimer text2Timer = new OneShotTimer(TimeSpan.FromSeconds(2));
        OneShotTimer text3Timer = new OneShotTimer(TimeSpan.FromSeconds(2));

        /// <summary>
        /// Each expiry reveals at most one more character of every line still typing. For example,
        /// line one has 21 characters, so it needs 21 expiries.
        /// </summary>
        OneShotTimer typeTimer = new OneShotTimer(TimeSpan.FromSeconds(.01));

        OneShotTimer endTimer = new OneShotTimer(TimeSpan.FromSeconds(2.8));
        
        public bool Finished = false;

        

        int toShow1 = 0;
        int toShow2 = 0;
        int toShow3 = 0;

        StringBuilder _builder = new StringBuilder();

        public IntroScreen():base(false,true)
        {
            _game = AvatarWarfareGame.Instance;

            string fontLoc = @"Font\";
            _largeFont = _game.Content.Load<SpriteFont>(fontLoc + "LargeFont");
            _largeFont = _game._largeSpaceFont;
            
        }

        Cue _beepCue;

        void Beep()
        {
            try
            {
                // A new beep starts only once the previous cue has stopped, so fast typing does
                // not stack overlapping beeps. Any sound failure is swallowed so the intro keeps
                // running.
                if (_beepCue == null || !_beepCue.IsPlaying)
                    _beepCue = SoundManager.Instance.PlayInstance("UIBeep");
            }
            catch
            {
            }
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            typeTimer.Update(gameTime.ElapsedGameTime);
            
            if (toShow1 >= msg1.Length)
                text2Timer.Update(gameTime.ElapsedGameTime);

            if (toShow2 >= msg2.Length)
                text3Timer.Update(gameTime.ElapsedGameTime);

            if (toShow3 >= msg3.Length)
                endTimer.Update(gameTime.ElapsedGameTime);

            // Lines two and three type only after their pause timers expire, and those timers run
            // only once the line above is complete, so in practice one line types at a time.
            if (typeTimer.Expired)
            {
                typeTimer.Reset();

                if (toShow1 < msg1.Length)
                {
                    Beep();
                    toShow1++;
                }

                if (text2Timer.Expired && toShow2 < msg2.Length)
                {
                    Beep();
                    toShow2++;
                }

                if (text3Timer.Expired && toShow3 < msg3.Length)
                {
                    Beep();
                    toShow3++;
                }
            }

            if (endTimer.Expired)
            {
                Finished = true;
            }

            base.OnUpdate(game, gameTime);
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafe = device.Viewport.TitleSafeArea;

            spriteBatch.Begin();
            // Starting three line spacings above the safe-area bottom makes the three lines end
            // exactly at that edge.
            float y = titleSafe.Bottom - _largeFont.LineSpacing * 3;

            spriteBatch.Draw(_game.DummyTexture, new Rectangle(0, 0, 1280, 720), Color.Black);

            // The shared builder is cleared and refilled with each line's revealed prefix, so no
            // new string is built per line each frame.
            _builder.Length = 0;
            _builder.Append(msg1, 0, toShow1);

            spriteBatch.DrawString(_largeFont, _builder,
                new Vector2(titleSafe.Left, y), Color.White);

            _builder.Length = 0;
            _builder.Append(msg2, 0, toShow2);

            y += _largeFont.LineSpacing;
            spriteBatch.DrawString(_largeFont, _builder,
                new Vector2(titleSafe.Left, y), Color.White);
            
            _builder.Length = 0;
            _builder.Append(msg3, 0, toShow3);

            y += _largeFont.LineSpacing;
            spriteBatch.DrawString(_largeFont, _builder,
                new Vector2(titleSafe.Left, y), Color.White);            

            spriteBatch.End();
            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
