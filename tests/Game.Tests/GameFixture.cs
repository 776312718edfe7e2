// Test helper: runs the real AvatarWarfareGame on its own thread (under Xvfb) and lets tests press keys
// through SDL, as a player would, and run code on the game thread between frames.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.Drawing.UI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Owns one running game for a whole test collection. Test threads never touch game objects
    /// directly. They queue work that the Hook component runs inside the game's update, so all
    /// reads and writes of game state happen on the game thread between frames.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public AvatarWarfareGame Game { get; private set; }

        /// <summary>
        /// Actions queued by OnGame from test threads; Hook drains them in queue order each Update.
        /// </summary>
        readonly ConcurrentQueue<Action> _work = new ConcurrentQueue<Action>();
        /// <summary>
        /// Set by the first Update, or by a failure in Run, so the constructor's wait ends either
        /// way.
        /// </summary>
        readonly ManualResetEventSlim _running = new ManualResetEventSlim();
        /// <summary>
        /// Written on the game thread before _running is set, so the constructor's Wait makes it
        /// visible to the test thread.
        /// </summary>
        Exception _crash;
        /// <summary>
        /// Count of Update calls. It uses Interlocked because the game thread writes it while
        /// Frames reads it from a test thread.
        /// </summary>
        long _frames;

        public GameFixture()
        {
            // A gamertag of its own keeps this run's saves apart from earlier runs.
            Environment.SetEnvironmentVariable("GAMERTAG", "Tester" + Environment.ProcessId);
            // A background thread lets the test process end even if Game.Run never returns.
            Thread thread = new Thread(Run) { IsBackground = true };
            thread.Start();
            // Blocks for up to a minute until the first Update has run, by which point Game is
            // assigned.
            Assert.True(_running.Wait(TimeSpan.FromMinutes(1)), "the game did not start");
            // A failure caught on the game thread fails fixture creation here rather than at the
            // first OnGame timeout.
            Assert.Null(_crash);
        }

        void Run()
        {
            try
            {
                // Game must be assigned before the Hook is built, since Hook's base constructor
                // takes fixture.Game.
                Game = new AvatarWarfareGame();
                Game.Components.Add(new Hook(this));
                // Run blocks this thread for the game's lifetime. The update loop it drives is the
                // only place queued work runs.
                Game.Run();
            }
            catch (Exception e)
            {
                _crash = e;
                // Setting the event here wakes the constructor at once rather than after its
                // one-minute timeout.
                _running.Set();
            }
        }

        sealed class Hook : GameComponent
        {
            readonly GameFixture _fixture;

            public Hook(GameFixture fixture) : base(fixture.Game) { _fixture = fixture; }

            public override void Update(GameTime gameTime)
            {
                // The frame is counted before queued work runs, so a check made in this update
                // already sees its count.
                Interlocked.Increment(ref _fixture._frames);
                _fixture._running.Set();
                // Keeps dequeuing until the queue is empty, so actions queued while draining also
                // run in this update.
                while (_fixture._work.TryDequeue(out Action action))
                    action();
            }
        }

        /// <summary>
        /// Runs f on the game thread after the next frame's update and returns its result.
        /// </summary>
        public T OnGame<T>(Func<T> f)
        {
            // result and error are captured by the closure and written on the game thread.
            // done.Wait orders those writes before the reads below.
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // Exceptions are caught inside the action so a failing check doesn't break the
                // game loop, and done is set either way.
                _work.Enqueue(() => { try { result = f(); } catch (Exception e) { error = e; } done.Set(); });
                // Must be called from a test thread: the wait ends only when Hook.Update runs the
                // action, within 30 seconds.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the game thread stopped");
            }
            if (error != null)
                throw new Exception("on the game thread", error);
            return result;
        }

        public void OnGame(Action a)
        {
            OnGame(() => { a(); return 0; });
        }

        public void WaitUntil(Func<bool> condition, int seconds, string what)
        {
            // Each check is a round trip to the game thread, so the condition is seen between
            // frames. It is evaluated at least once, even when seconds is 0.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!OnGame(condition))
            {
                // On timeout, the message ends with Describe's snapshot of the state and current
                // screens, itself read on the game thread.
                Assert.True(DateTime.Now < end, "timed out waiting for " + what + " at " + OnGame(Describe));
                Thread.Sleep(50);
            }
        }

        string Describe()
        {
            // Runs on the game thread. FrontEnd and GameScreen may be null, so their screens are
            // added only when present.
            string text = Game.CurrentGameState + ", root " + Game.ScreenManager.CurrentScreen;
            if (Game.FrontEnd != null)
                text += ", front end " + Game.FrontEnd._uiGroup.CurrentScreen;
            if (Game.GameScreen != null)
                text += ", match " + Game.GameScreen._uiGroup.CurrentScreen;
            return text;
        }

        public void Frames(int count)
        {
            // Example: count 3 with 100 updates so far gives target 103. The check runs in Update
            // after the increment, so it passes in the update that reaches 103.
            long target = Interlocked.Read(ref _frames) + count;
            WaitUntil(() => Interlocked.Read(ref _frames) >= target, 30, count + " frames");
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern int SDL_PushEvent(byte[] sdlEvent);

        /// <summary>
        /// Presses and releases a key through SDL's event queue, as the keyboard would.
        /// </summary>
        public void Press(Keys key)
        {
            PushKey(0x300, key);
            // Waiting a few frames after each event gives the game updates in which to see the key
            // down and then up again.
            Frames(3);
            PushKey(0x301, key);
            Frames(3);
        }

        public void KeyDown(Keys key)
        {
            PushKey(0x300, key);
        }

        public void KeyUp(Keys key)
        {
            PushKey(0x301, key);
        }

        /// <summary>
        /// Builds a raw SDL_Event. Type 0x300 pushes a key going down and 0x301 a key going up, as
        /// Press, KeyDown and KeyUp use them.
        /// </summary>
        static void PushKey(uint type, Keys key)
        {
            int sym;
            switch (key)
            {
                case Keys.Enter: sym = 13; break;
                case Keys.Escape: sym = 27; break;
                case Keys.Tab: sym = 9; break;
                case Keys.Space: sym = 32; break;
                case Keys.Up: sym = 0x40000052; break;
                case Keys.Down: sym = 0x40000051; break;
                case Keys.Left: sym = 0x40000050; break;
                case Keys.Right: sym = 0x4000004F; break;
                // Letter and digit Keys values equal their upper-case ASCII codes, and SDL key
                // codes for them are lower-case ASCII. So Keys.W (87) becomes 'w' (119).
                default: sym = char.ToLowerInvariant((char)key); break;
            }
            // 56 bytes is the size of SDL2's SDL_Event union. The keyboard event keeps its state
            // byte at offset 12 (1 pressed, 0 released) and its key code at 20.
            byte[] e = new byte[56];
            BitConverter.GetBytes(type).CopyTo(e, 0);
            e[12] = (byte)(type == 0x300 ? 1 : 0);
            BitConverter.GetBytes(sym).CopyTo(e, 20);
            // SDL_PushEvent returns 1 when the event was queued, so any other result fails the
            // test at once.
            Assert.Equal(1, SDL_PushEvent(e));
        }

        /// <summary>
        /// Holds a key down for the given number of frames.
        /// </summary>
        public void Hold(Keys key, int frames)
        {
            PushKey(0x300, key);
            // Example: Hold(Keys.W, 40) keeps W down across at least 40 updates, then releases it
            // and waits three more frames.
            Frames(frames);
            PushKey(0x301, key);
            Frames(3);
        }

        /// <summary>
        /// Clicks a mouse button in the middle of the window through the X server, as a mouse would.
        /// </summary>
        public void Click(int button)
        {
            // The button goes down and up in separate xdotool steps with three frames between, so
            // the game sees the press and the release in different updates.
            foreach (string step in new[] { "mousemove 640 360 mousedown " + button, "mouseup " + button })
            {
                // Waiting for xdotool to exit puts the event in the X server before frames are
                // counted.
                using (Process p = Process.Start("xdotool", step))
                    p.WaitForExit();
                Frames(3);
            }
        }

        public MenuItemElement Focused(MenuScreen menu)
        {
            // Reads MenuScreen's non-public _focused field by reflection; call it on the game
            // thread.
            return (MenuItemElement)typeof(MenuScreen).GetField("_focused", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        /// <summary>
        /// Moves the menu's focus down to the item with the tag and selects it with Enter.
        /// </summary>
        public void Choose(MenuScreen menu, object tag)
        {
            // Checks the focused item's Tag before each Down press, for up to 12 presses. If the
            // tag is never reached, Enter still selects whatever has focus then.
            for (int i = 0; i < 12 && !OnGame(() => Focused(menu) != null && Equals(Focused(menu).Tag, tag)); i++)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        public bool AtMainMenu()
        {
            // Evaluated on the game thread. It is true only when the front end is the root screen
            // and its inner group shows MainMenu.
            return Game.FrontEnd != null && Game.ScreenManager.CurrentScreen == Game.FrontEnd && Game.FrontEnd._uiGroup.CurrentScreen is MainMenu;
        }

        /// <summary>
        /// Brings the game to the main menu: signs in from the start screen, or leaves a match.
        /// </summary>
        public void ToMainMenu()
        {
            // Allows up to 120 seconds for start-up, until either the front end or a match is the
            // root screen.
            WaitUntil(() => Game.FrontEnd != null && (Game.ScreenManager.CurrentScreen == Game.FrontEnd ||
                Game.ScreenManager.CurrentScreen == Game.GameScreen), 120, "the front end");
            if (OnGame(() => Game.GameScreen != null && Game.ScreenManager.CurrentScreen == Game.GameScreen))
            {
                // Ends a running match directly instead of working through the in-game menus.
                OnGame(() => Game.EndGame());
            }
            // Makes up to five backing-out presses while in menus but on neither MainMenu nor
            // StartScreen. Enter dismisses a dialog, and Escape leaves other screens.
            for (int i = 0; i < 5 && OnGame(() => Game.CurrentGameState == GameState.InMenus &&
                !(Game.FrontEnd._uiGroup.CurrentScreen is MainMenu || Game.FrontEnd._uiGroup.CurrentScreen is StartScreen)); i++)
                Press(OnGame(() => Game.FrontEnd._uiGroup.CurrentScreen is DialogScreen) ? Keys.Enter : Keys.Escape);
            if (OnGame(() => Game.FrontEnd._uiGroup.CurrentScreen is StartScreen))
            {
                // Enter signs a gamer in only when none is signed in. The next Enter moves on once
                // exactly one gamer is signed in.
                if (OnGame(() => Gamer.SignedInGamers.Count == 0))
                    Press(Keys.Enter);
                WaitUntil(() => Gamer.SignedInGamers.Count == 1, 10, "the sign-in");
                Press(Keys.Enter);
            }
            WaitUntil(AtMainMenu, 30, "the main menu");
        }

        /// <summary>
        /// Brings the game into a practice match with the local player spawned.
        /// </summary>
        public void InMatch()
        {
            // Inside a match, presses Escape up to five times to close menus or the scoreboard
            // until the HUD shows.
            for (int i = 0; i < 5 && OnGame(() => Game.CurrentGameState == GameState.Playing && !(Game.GameScreen._uiGroup.CurrentScreen is InGameHUD)); i++)
                Press(Keys.Escape);
            // A match already in play is reused, so tests sharing the fixture don't start a new
            // one each time.
            if (OnGame(() => Game.CurrentGameState == GameState.Playing))
                return;
            if (OnGame(() => Game.CurrentGameState == GameState.InMenus))
            {
                ToMainMenu();
                MainMenu menu = OnGame(() => (MainMenu)Game.FrontEnd._uiGroup.CurrentScreen);
                // From the menus, PlayLocally is chosen. Any other state, such as a pending
                // respawn, goes straight to the wait below.
                Choose(menu, MainMenuItems.PlayLocally);
            }
            WaitUntil(() => Game.CurrentGameState == GameState.ReadyToRespawn && Game.GameScreen._uiGroup.CurrentScreen is SummaryScreen, 30, "the scoreboard");
            // The match waits on the scoreboard to respawn; Space spawns the player and the HUD
            // replaces the scoreboard.
            Press(Keys.Space);
            WaitUntil(() => Game.CurrentGameState == GameState.Playing && Game.GameScreen._uiGroup.CurrentScreen is InGameHUD, 10, "the spawn");
        }

        public void Dispose()
        {
            // The exit is requested on the game thread. Game stays null only if Run failed before
            // assigning it.
            if (Game != null)
                OnGame(() => Game.Exit());
        }
    }

    /// <summary>
    /// xUnit builds one GameFixture for all classes in the "Game" collection and runs their tests
    /// one at a time, so one game serves them all.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
