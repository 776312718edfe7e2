// Stand-in for the absent DRARAVAN engine's game base: the 1280x720 window, the screen stack, the background load and the network session glue.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Input;
using DRARAVAN.Net;

namespace DRARAVAN
{
    /// <summary>
    /// Base of a game. Each frame it polls input, runs the screen stack (ScreenManager) and the network
    /// session; SecondaryLoad runs on a worker thread once the graphics device is ready, while frames go on.
    /// Completions of asynchronous work (session create/join) are handed to the game thread.
    /// </summary>
    public class DRARAVANGame : Game
    {
        private static readonly BlendState BrightenBlend = new BlendState
        {
            ColorSourceBlend = Blend.DestinationColor,
            ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One,
        };

        private static readonly BlendState DarkenBlend = new BlendState
        {
            ColorBlendFunction = BlendFunction.ReverseSubtract,
            ColorSourceBlend = Blend.DestinationColor,
            ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.One,
        };

        private readonly GraphicsDeviceManager _graphics;
        private readonly Queue<Action> _gameThreadWork = new Queue<Action>();
        private readonly PacketReader _packetReader = new PacketReader();
        private readonly Version _version;
        // The sprite batch screens draw with (made in LoadContent).
        private SpriteBatch _spriteBatch;
        private NetworkSessionEndReason? _sessionEndReason;

        /// <summary>
        /// Sets up a 1280x720 back buffer (with multisampling if asked), the placeholder content manager,
        /// input and the root screen group.
        /// </summary>
        public DRARAVANGame(bool preferMultiSampling, Version version)
        {
            Instance = this;
            _version = version;
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = 1280;
            _graphics.PreferredBackBufferHeight = 720;
            _graphics.PreferMultiSampling = preferMultiSampling;
            Content = new PlaceholderContentManager(Services, "Content");
            InputManager = new InputManager();
            ScreenManager = new ScreenGroup(false);
            PauseDuringGuide = true;
        }

        /// <summary>Gets the running game.</summary>
        public static DRARAVANGame Instance { get; private set; }

        /// <summary>Gets the game's version.</summary>
        public Version Version
        {
            get { return _version; }
        }

        /// <summary>Gets the input of every controller, polled once per frame.</summary>
        public InputManager InputManager { get; private set; }

        /// <summary>Gets the root screen group.</summary>
        public ScreenGroup ScreenManager { get; private set; }

        /// <summary>Gets a 1x1 white texture for drawing plain rectangles.</summary>
        public Texture2D DummyTexture { get; private set; }

        /// <summary>
        /// Gets or sets the picture's brightness: 0 leaves it as drawn, 1 doubles every colour, -1 makes it black.
        /// </summary>
        public float Brightness { get; set; }

        /// <summary>Gets or sets whether screens stop updating while a Guide dialog is open.</summary>
        public bool PauseDuringGuide { get; set; }

        /// <summary>Gets or sets whether the outline of the title-safe area is drawn over the picture.</summary>
        public bool ShowTitleSafeArea { get; set; }

        /// <summary>Gets the session the game is in, or null.</summary>
        public NetworkSession CurrentNetworkSession { get; private set; }

        /// <summary>The achievements checked each frame: the current player's manager.</summary>
        internal IAchievementTracker ActiveAchievements { get; set; }

        /// <summary>
        /// Starts listening to the gamer services: when the selected gamer signs out, OnPlayerSignedOut is
        /// called on the game thread.
        /// </summary>
        protected void StartGamerServices()
        {
            SignedInGamer.SignedOut += delegate(object sender, SignedOutEventArgs e)
            {
                RunOnGameThread(delegate
                {
                    if (Screen.SelectedPlayerIndex == e.Gamer.PlayerIndex)
                    {
                        OnPlayerSignedOut(e.Gamer);
                    }
                });
            };
        }

        /// <summary>Reports the error and closes the game.</summary>
        public void CrashGame(Exception exception)
        {
            Console.Error.WriteLine("The game stopped after an error:");
            Console.Error.WriteLine(exception);
            Exit();
        }

        /// <summary>Opens the marketplace for the selected player.</summary>
        public void ShowMarketPlace()
        {
            Guide.ShowMarketplace(Screen.SelectedPlayerIndex ?? PlayerIndex.One);
        }

        /// <summary>
        /// Creates a session and makes it the current one; callback gets whether that worked.
        /// </summary>
        /// <param name="allowHostMigration">true: when the host leaves, another gamer becomes the host and the game goes on.</param>
        /// <param name="allowJoinInProgress">not used: the stand-in lets gamers join whenever there is room.</param>
        public void HostGame(NetworkSessionType sessionType, NetworkSessionProperties properties, IEnumerable<SignedInGamer> localGamers,
            int maxGamers, bool allowHostMigration, bool allowJoinInProgress, SuccessCallback callback)
        {
            LeaveGame();
            NetworkSession.BeginCreate(sessionType, localGamers, maxGamers, 0, properties,
                EnterWhenDone(delegate(IAsyncResult result)
                {
                    NetworkSession session = NetworkSession.EndCreate(result);
                    session.AllowHostMigration = allowHostMigration;
                    return session;
                }, "Could not create a network session: ", callback), null);
        }

        /// <summary>Joins a session found by NetworkSession.Find; callback gets whether that worked.</summary>
        public void JoinGame(AvailableNetworkSession availableSession, SuccessCallback callback)
        {
            LeaveGame();
            NetworkSession.BeginJoin(availableSession,
                EnterWhenDone(NetworkSession.EndJoin, "Could not join the network session: ", callback), null);
        }

        /// <summary>
        /// Joins the session whose invitation was accepted; callback gets whether that worked.
        /// </summary>
        public void JoinInvitedGame(IEnumerable<SignedInGamer> localGamers, SuccessCallback callback)
        {
            LeaveGame();
            NetworkSession.BeginJoinInvited(localGamers,
                EnterWhenDone(NetworkSession.EndJoinInvited, "Could not join the network session: ", callback), null);
        }

        /// <summary>Leaves the current session, if any.</summary>
        public void LeaveGame()
        {
            NetworkSession session = CurrentNetworkSession;
            if (session == null)
            {
                return;
            }
            CurrentNetworkSession = null;
            _sessionEndReason = null;
            session.Dispose();
        }

        /// <summary>Loads the rest of the game; runs on a worker thread while frames go on.</summary>
        protected virtual void SecondaryLoad()
        {
        }

        /// <summary>Called for each gamer that joins the current session (the local gamers too).</summary>
        protected virtual void OnGamerJoined(NetworkGamer gamer)
        {
        }

        /// <summary>Called for each gamer that leaves the current session.</summary>
        protected virtual void OnGamerLeft(NetworkGamer gamer)
        {
        }

        /// <summary>Called for each message received in the current session.</summary>
        protected virtual void OnMessage(Message message)
        {
        }

        /// <summary>Called when the selected gamer signs out.</summary>
        protected virtual void OnPlayerSignedOut(SignedInGamer gamer)
        {
        }

        /// <summary>Called when the current session ends; the session is left afterwards.</summary>
        public virtual void OnSessionEnded(NetworkSessionEndReason reason)
        {
        }

        /// <summary>Called once per frame while in a session, to send the local players' state.</summary>
        protected virtual void SendNetworkUpdates(NetworkSession session, GameTime gameTime)
        {
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            DummyTexture = new Texture2D(GraphicsDevice, 1, 1);
            DummyTexture.SetData(new Color[] { Color.White });
            base.LoadContent();

            Thread loader = new Thread(RunSecondaryLoad);
            loader.Name = "SecondaryLoad";
            loader.IsBackground = true;
            loader.Start();
        }

        protected override void Update(GameTime gameTime)
        {
            RunGameThreadWork();
            if (!PauseDuringGuide || !Guide.IsVisible)
            {
                InputManager.Update();
                ScreenManager.ProcessInput(InputManager, gameTime);
                ScreenManager.Update(this, gameTime);
            }
            if (ActiveAchievements != null)
            {
                ActiveAchievements.CheckAchievements();
            }
            UpdateNetworkSession(gameTime);
            DRARAVAN.Audio.SoundManager.Instance.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            ScreenManager.Draw(GraphicsDevice, _spriteBatch, gameTime);
            DrawOverlays();
            base.Draw(gameTime);
        }

        private void DrawOverlays()
        {
            Rectangle screen = GraphicsDevice.Viewport.Bounds;
            float brightness = MathHelper.Clamp(Brightness, -1, 1);
            if (brightness != 0)
            {
                // Multiplies every colour by (1 + brightness).
                float amount = Math.Abs(brightness);
                _spriteBatch.Begin(SpriteSortMode.Deferred, brightness > 0 ? BrightenBlend : DarkenBlend);
                _spriteBatch.Draw(DummyTexture, screen, new Color(amount, amount, amount, 1f));
                _spriteBatch.End();
            }
            if (ShowTitleSafeArea)
            {
                Rectangle safe = GraphicsDevice.Viewport.TitleSafeArea;
                _spriteBatch.Begin();
                _spriteBatch.Draw(DummyTexture, new Rectangle(safe.Left, safe.Top, safe.Width, 1), Color.White);
                _spriteBatch.Draw(DummyTexture, new Rectangle(safe.Left, safe.Bottom - 1, safe.Width, 1), Color.White);
                _spriteBatch.Draw(DummyTexture, new Rectangle(safe.Left, safe.Top, 1, safe.Height), Color.White);
                _spriteBatch.Draw(DummyTexture, new Rectangle(safe.Right - 1, safe.Top, 1, safe.Height), Color.White);
                _spriteBatch.End();
            }
        }

        private void RunSecondaryLoad()
        {
            try
            {
                SecondaryLoad();
            }
            catch (Exception e)
            {
                CrashGame(e);
            }
        }

        private void RunOnGameThread(Action work)
        {
            lock (_gameThreadWork)
            {
                _gameThreadWork.Enqueue(work);
            }
        }

        private void RunGameThreadWork()
        {
            while (true)
            {
                Action work;
                lock (_gameThreadWork)
                {
                    if (_gameThreadWork.Count == 0)
                    {
                        return;
                    }
                    work = _gameThreadWork.Dequeue();
                }
                work();
            }
        }

        /// <summary>
        /// The completion of an asynchronous create or join: ends it with end (a failure is reported with
        /// the failure text) and enters the session, or reports the failure to callback, on the game thread.
        /// </summary>
        private AsyncCallback EnterWhenDone(Func<IAsyncResult, NetworkSession> end, string failure, SuccessCallback callback)
        {
            return delegate(IAsyncResult result)
            {
                NetworkSession session = null;
                try
                {
                    session = end(result);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(failure + e.Message);
                }
                RunOnGameThread(delegate { EnterSession(session, callback); });
            };
        }

        private void EnterSession(NetworkSession session, SuccessCallback callback)
        {
            if (session != null)
            {
                LeaveGame();
                CurrentNetworkSession = session;
                session.GamerJoined += delegate(object sender, GamerJoinedEventArgs e)
                {
                    if (sender == CurrentNetworkSession)
                    {
                        OnGamerJoined(e.Gamer);
                    }
                };
                session.GamerLeft += delegate(object sender, GamerLeftEventArgs e)
                {
                    if (sender == CurrentNetworkSession)
                    {
                        OnGamerLeft(e.Gamer);
                    }
                };
                session.SessionEnded += delegate(object sender, NetworkSessionEndedEventArgs e)
                {
                    if (sender == CurrentNetworkSession)
                    {
                        _sessionEndReason = e.EndReason;
                    }
                };
            }
            if (callback != null)
            {
                callback(session != null);
            }
        }

        private void UpdateNetworkSession(GameTime gameTime)
        {
            NetworkSession session = CurrentNetworkSession;
            if (session == null)
            {
                return;
            }
            SendNetworkUpdates(session, gameTime);
            if (CurrentNetworkSession != session)
            {
                return;
            }

            // Raises GamerJoined / GamerLeft / SessionEnded.
            session.Update();
            if (_sessionEndReason.HasValue && CurrentNetworkSession == session)
            {
                NetworkSessionEndReason reason = _sessionEndReason.Value;
                _sessionEndReason = null;
                OnSessionEnded(reason);
                if (CurrentNetworkSession == session)
                {
                    LeaveGame();
                }
                return;
            }

            for (int i = 0; i < session.LocalGamers.Count && CurrentNetworkSession == session; i++)
            {
                LocalNetworkGamer gamer = session.LocalGamers[i];
                while (CurrentNetworkSession == session && gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(_packetReader, out sender);
                    Message message = Message.ReadMessage(_packetReader, sender);
                    if (message.Echo || sender != gamer)
                    {
                        OnMessage(message);
                    }
                }
            }
        }
    }
}
