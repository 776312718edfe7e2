/*
 * Shows every gamer's points, tags, deaths, assists and rank, rebuilt from the network session on
 * each update and sorted by points. OnUpdate also watches the game state: once a review has been
 * seen, the next switch to Playing closes the screen. The review countdown lives in the
 * OneShotTimer handed in through Timer. UpdateReview advances it, and on the host its expiry
 * restarts the round and broadcasts the state. Which buttons work, and what the footer says,
 * depend on the current game state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Audio;
using DRARAVAN.Input;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Net;

namespace DRARAVAN.AvatarWarfare.UI
{
    /// <summary>
    /// The scoreboard. While waiting to respawn (after joining or a death) A respawns the player;
    /// during the review between rounds it stays until the next round starts (UpdateReview);
    /// while playing, B closes it. X opens the loadout.
    /// </summary>
    public class SummaryScreen : Screen
    {
        /// <summary>
        /// Length of the review between rounds.
        /// </summary>
        public static TimeSpan SummaryTime
        {
            get { return TimeSpan.FromSeconds(20); }
        }

        /// <summary>
        /// A copy of one player's numbers, taken when the board is rebuilt, so drawing reads no
        /// network objects.
        /// </summary>
        private struct Score
        {
            public string Gamertag;
            public int Points, Kills, Deaths, Assists, Rank;
            public Team Team;
        }

        AvatarWarfareGame _game = AvatarWarfareGame.Instance;
        List<Score> _scores = new List<Score>();
        /// <summary>
        /// Null until Timer is set, and while it is null TimeLeft reports zero.
        /// </summary>
        OneShotTimer _timer;
        /// <summary>
        /// Set when the state is seen as Review, so that only a return to Playing after a review
        /// closes the screen. If the board was opened during play, B or Back closes it instead.
        /// </summary>
        bool _reviewing;

        public OneShotTimer Timer
        {
            set { _timer = value; }
        }

        public TimeSpan TimeLeft
        {
            // Example: a 20 s timer with 12.4 s elapsed leaves 7.6 s, which the footer truncates
            // to 7.
            get { return _timer == null ? TimeSpan.Zero : _timer.MaxTime - _timer.ElaspedTime; }
        }

        public SummaryScreen()
            : base(true, true)
        {
        }

        /// <summary>
        /// Fills the board from every gamer's player, most points first.
        /// </summary>
        public void PopulatePlayerScores()
        {
            _scores.Clear();
            // Without a session the board stays empty.
            if (_game.CurrentNetworkSession == null)
                return;

            foreach (NetworkGamer gamer in _game.CurrentNetworkSession.AllGamers)
            {
                Player player = gamer.Tag as Player;
                // Gamers whose Tag does not yet hold a Player are left off the board.
                if (player == null)
                    continue;
                Score score = new Score();
                score.Gamertag = gamer.Gamertag;
                score.Points = player.Points;
                score.Kills = player.Kills;
                score.Deaths = player.Deaths;
                score.Assists = player.Assists;
                score.Rank = player.RankNumber;
                score.Team = player.Team;
                _scores.Add(score);
            }
            // Comparing b to a gives descending points. List.Sort is not stable, so players tied
            // on points may change places between rebuilds.
            _scores.Sort(delegate(Score a, Score b) { return b.Points.CompareTo(a.Points); });
        }

        /// <summary>
        /// Counts down the review between rounds; once it is over the host starts the next round
        /// and the others follow its state message. The game calls it every frame of the review,
        /// whatever screen is open.
        /// </summary>
        public void UpdateReview(GameTime gameTime)
        {
            // Every machine advances its own copy of the timer, so each one shows the countdown.
            if (_timer != null)
                _timer.Update(gameTime.ElapsedGameTime);
            if (_timer != null && _timer.Expired && _game.LocalPlayer.Gamer.IsHost)
            {
                // A fresh round clock of GameTimeLength replaces the old one before the state is
                // sent.
                _game.GameTimeTimer = new OneShotTimer(AvatarWarfareGame.GameTimeLength);
                _game.GameScreen.HUD.StartRound();
                _game.GameScreen.HUD.RespawnPlayer();
                GameStateMessage.Send(_game.MyNetworkGamer);
            }
        }

        protected override void OnUpdate(DRARAVANGame game, GameTime gameTime)
        {
            // Rebuilt every frame so the board follows live scores.
            PopulatePlayerScores();

            if (_game.CurrentGameState == GameState.Review)
            {
                _reviewing = true;
            }
            else if (_reviewing && _game.CurrentGameState == GameState.Playing)
            {
                _reviewing = false;
                // The screen removes itself once play resumes after the review.
                PopMe();
            }

            base.OnUpdate(game, gameTime);
        }

        protected override void OnPlayerInput(InputManager inputManager, GameController controller, KeyboardInput chatPad, GameTime gameTime)
        {
            // In ReadyToRespawn, A marks the game as started, respawns the local player and closes
            // the board.
            if (_game.CurrentGameState == GameState.ReadyToRespawn && controller.PressedButtons.A)
            {
                SoundManager.Instance.PlayInstance("Click");
                _game.GameStarted = true;
                _game.GameScreen.HUD.RespawnPlayer();
                PopMe();
            }
            else if (_game.CurrentGameState == GameState.Playing && (controller.PressedButtons.B || controller.PressedButtons.Back))
            {
                PopMe();
            }
            else if (controller.PressedButtons.X)
            {
                SoundManager.Instance.PlayInstance("Click");
                _game.GameScreen.ShowEquipScreen();
            }

            base.OnPlayerInput(inputManager, controller, chatPad, gameTime);
        }

        protected override void OnDraw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime gameTime)
        {
            Rectangle titleSafeArea = device.Viewport.TitleSafeArea;
            Vector2 position = new Vector2(titleSafeArea.Left + 40, titleSafeArea.Top + 20);
            SpriteFont font = _game._smallFont;

            spriteBatch.Begin();
            spriteBatch.Draw(_game.DummyTexture, device.Viewport.Bounds, new Color(0, 0, 0, 0.6f));
            DrawingTools.DrawOutlinedText(spriteBatch, _game._largeSpaceFont, "Scoreboard", position, AWColors.MenuLightTurquoise, Color.Black, 1);
            position.Y += _game._largeSpaceFont.LineSpacing;

            string[] headers = { "Player", "Points", "Tags", "Deaths", "Assists", "Rank" };
            // X offsets of the six columns in pixels from the left edge. The name column gets 400
            // pixels and each of the others gets 120.
            float[] columns = { 0, 400, 520, 640, 760, 880 };
            for (int c = 0; c < headers.Length; c++)
                DrawingTools.DrawOutlinedText(spriteBatch, font, headers[c], position + new Vector2(columns[c], 0), AWColors.MenuLightTurquoise, Color.Black, 1);
            position.Y += font.LineSpacing;

            for (int i = 0; i < _scores.Count; i++)
            {
                Score s = _scores[i];
                // Rows for the local player's team, the local player included, are orange and the
                // rest are turquoise.
                Color color = s.Team == _game.LocalPlayer.Team ? AWColors.MenuBurntOrange : AWColors.MenuDarkTurquoise;
                string[] values = { s.Gamertag, s.Points.ToString(), s.Kills.ToString(), s.Deaths.ToString(), s.Assists.ToString(), s.Rank.ToString() };
                for (int c = 0; c < values.Length; c++)
                    DrawingTools.DrawOutlinedText(spriteBatch, font, values[c], position + new Vector2(columns[c], 0), color, Color.Black, 1);
                position.Y += font.LineSpacing;
            }

            // The footer depends on the state: a countdown in Review, a spawn hint in
            // ReadyToRespawn and a back hint otherwise.
            string footer = _game.CurrentGameState == GameState.Review ? "Next Round In " + (int)TimeLeft.TotalSeconds :
                _game.CurrentGameState == GameState.ReadyToRespawn ? "A: Spawn   X: Loadout" : "B: Back   X: Loadout";
            // Pinned 40 pixels above the bottom of the title-safe area, however many rows are
            // drawn.
            DrawingTools.DrawOutlinedText(spriteBatch, _game._medFont, footer, new Vector2(titleSafeArea.Left + 40, titleSafeArea.Bottom - 40), AWColors.MenuLightTurquoise, Color.Black, 1);
            spriteBatch.End();

            base.OnDraw(device, spriteBatch, gameTime);
        }
    }
}
