/*
 * Runs the game's front end: a stack of intro, start, menu and connecting screens inside a UI
 * screen group, placed between an attract-mode background group and a fading black overlay. The
 * start screen asks a gamer to sign in, opens a per-gamer save device (moving a shared stats file
 * into it the first time), and then pushes the main menu. Menu choices send trial players to the
 * marketplace, redeem promo codes through the Guide keyboard, or start play. Online play fetches
 * sessions, drops banned hosts, shuffles the rest and tries them one by one through JoinCallback,
 * and hosts instead when joins fail too often, take too long or run out. PopToMainMenu and
 * PopToStartScreen unwind the UI stack and rebuild the intro screens whenever it empties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Collections;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Timers;
using DRARAVAN.Input;
using DRARAVAN.IO.Storage;
using DRARAVAN.Audio;
using DRARAVAN.Security.Cryptography;

using DRARAVAN.AvatarWarfare.UI;

namespace DRARAVAN.AvatarWarfare
{
    public class FrontEndScreen : ScreenGroup
    {
        public AvatarWarfareGame _game;

        /// <summary>
        /// Replaced with a new instance each time Awards is chosen from the main menu.
        /// </summary>
        private AchievementScreen<AWPlayerStats> _achievementScreen;

        private MainMenu _mainMenu;
        private OptionsMenu _optionsMenu;
        private SpriteBatch SpriteBatch;

        public ScreenGroup BackgroundScreenGroup;
        /// <summary>
        /// The navigable stack: advert, upsell and start screen at the bottom, then the main menu
        /// and whatever it opens. CurrentScreen is its top and is null once everything is popped.
        /// </summary>
        public ScreenGroup _uiGroup = new ScreenGroup(true);

        #region Intro Screens

        public Screen _adScreen = new Screen(true, false);
        public Screen _upSellScreen = new Screen(true, false);

        public Screen _fadeScreen = new Screen(false, true);

        #endregion

        public SpriteFont _largeFont;

        bool _localGame = false;

        private Texture2D _UpSellImg;
        private Texture2D _Advert;

        #region Connecting Screen

        private Screen _connectingScreen = new Screen(true, false);

        /// <summary>
        /// Candidates for an online join. It is rebuilt on each PlayOnline choice and consumed
        /// front to back by TryNextSession.
        /// </summary>
        public Queue<AvailableNetworkSession> NetworkSessions = new Queue<AvailableNetworkSession>();
        /// <summary>
        /// Join attempts since PlayOnline was chosen. TryNextSession increments it before each
        /// dequeue, and JoinCallback checks it.
        /// </summary>
        private int retries;
        /// <summary>
        /// Set when PlayOnline is chosen. JoinCallback stops trying sessions once more than 10
        /// seconds have passed since then.
        /// </summary>
        private DateTime connectStartTime;

        #endregion

        #region Start Stufff



        StartScreen _startScreen = new StartScreen();

        #endregion
        #region General Game Stuff

        /// <summary>
        /// Drives the opening fade from opaque black to transparent over three seconds. It advances
        /// only while the fade screen updates.
        /// </summary>
        OneShotTimer _fadeTimer = new OneShotTimer(TimeSpan.FromSeconds(3));

        private PromoCode.PromoCodeManager _promoManager;
        /// <summary>
        /// Indexed by the integer value of PromoCodeIds. InitPromoCodes fills seventeen slots, one
        /// per registered code, so adding an id needs a larger array.
        /// </summary>
        public PromoCode[] PromoCodes = new PromoCode[17];


        /// <summary>
        /// Creates the manager for this gamer and save device, then registers each code by name
        /// with its reward text and id. It must run before RedeemCode or the menu's Redeem item,
        /// because both use _promoManager.
        /// </summary>
        public void InitPromoCodes(SignedInGamer gamer, SaveDevice saveDevice)
        {
            _promoManager = new PromoCode.PromoCodeManager(gamer, saveDevice);

            PromoCodes[(int)PromoCodeIds.UnlockAll] = _promoManager.RegisterCode("AWUnlockAll", "Everything", PromoCodeIds.UnlockAll);

            PromoCodes[(int)PromoCodeIds.AllGrenades] = _promoManager.RegisterCode("AWUnlockAllGrenades", "All Grenades", PromoCodeIds.AllGrenades);
            PromoCodes[(int)PromoCodeIds.AllGuns] = _promoManager.RegisterCode("AWUnlockAllGuns", "All Guns", PromoCodeIds.AllGuns);
            PromoCodes[(int)PromoCodeIds.AllKillstreaks] = _promoManager.RegisterCode("AWUnlockAllKillstreaks", "All Killstreaks", PromoCodeIds.AllKillstreaks);
            PromoCodes[(int)PromoCodeIds.AllPerks] = _promoManager.RegisterCode("AWUnlockAllPerks", "All Perks", PromoCodeIds.AllPerks);

            PromoCodes[(int)PromoCodeIds.Concussion] = _promoManager.RegisterCode("AWUnlockConcussion", "Concussion Grenades", PromoCodeIds.Concussion);
            PromoCodes[(int)PromoCodeIds.Flash] = _promoManager.RegisterCode("AWUnlockFlash", "Flash Grenades", PromoCodeIds.Flash);
            PromoCodes[(int)PromoCodeIds.AK47] = _promoManager.RegisterCode("AWUnlockAK47", "Assault Rifle 47", PromoCodeIds.AK47);
            PromoCodes[(int)PromoCodeIds.Mag44] = _promoManager.RegisterCode("AWUnlockMag44", "King Caliber 44", PromoCodeIds.Mag44);
            PromoCodes[(int)PromoCodeIds.L86] = _promoManager.RegisterCode("AWUnlockL86", "Light 86 Machine Gun", PromoCodeIds.L86);
            PromoCodes[(int)PromoCodeIds.MK11] = _promoManager.RegisterCode("AWUnlockMK11", "Semi-Auto Rifle 11", PromoCodeIds.MK11);
            PromoCodes[(int)PromoCodeIds.MCS870] = _promoManager.RegisterCode("AWUnlockMCS870", "Combat Shotgun 80", PromoCodeIds.MCS870);
            PromoCodes[(int)PromoCodeIds.FNP90] = _promoManager.RegisterCode("AWUnlockFNP90", "Machine Pistol 90", PromoCodeIds.FNP90);
            PromoCodes[(int)PromoCodeIds.Smoke] = _promoManager.RegisterCode("AWUnlockSmoke", "Smoke Grenades", PromoCodeIds.Smoke);
            PromoCodes[(int)PromoCodeIds.Spawn] = _promoManager.RegisterCode("AWUnlockSpawn", "Spawn Point Grenades", PromoCodeIds.Spawn);
            PromoCodes[(int)PromoCodeIds.Sticky] = _promoManager.RegisterCode("AWUnlockSticky", "Sticky Grenades", PromoCodeIds.Sticky);
            PromoCodes[(int)PromoCodeIds.ECM] = _promoManager.RegisterCode("AWUnlockECM", "ECM Grenades", PromoCodeIds.ECM);

            // Runs only after every code has been registered.
            _promoManager.LoadCodes();

            // Fetched by name with a null id, so it has no slot in PromoCodes.
            CMZPromoCode = _promoManager.GetDisplayCode("CastleMinerZStartWithRPG", "Start With a RPG", null);
        }

        public PromoCode CMZPromoCode;

        /// <summary>
        /// Redeems only when the code is not already redeemed, so repeated calls for the same id do
        /// nothing.
        /// </summary>
        public void RedeemCode(PromoCodeIds id)
        {
            PromoCode code = PromoCodes[(int)id];
            if (!code.Redeemed)
            {
                _promoManager.Redeem(PromoCodes[(int)id]);
            }
        }

        /// <summary>
        /// Builds the screen layers: the background group, then the UI group, then the fade
        /// overlay. It loads the advert and upsell images and wires each screen's draw, update and
        /// input events to the handlers below.
        /// </summary>
        public FrontEndScreen(AvatarWarfareGame game)
            : base(false)
        {
            _game = game;

            this._largeFont = game._largeSpaceFont;

            this.SpriteBatch = new SpriteBatch(game.GraphicsDevice);

            BackgroundScreenGroup = new ScreenGroup(true);
            PushScreen(BackgroundScreenGroup);
            BackgroundScreenGroup.PushScreen(new AttractModeBackgroundScreen(_game));
            _Advert = game.Content.Load<Texture2D>("UI\\Screens\\Advert");
            _UpSellImg = game.Content.Load<Texture2D>("UI\\Screens\\Upsell");
            PushScreen(_uiGroup);
            PushScreen(_fadeScreen);

            // Pushed in this order so the start screen is on top. Popping it reveals the upsell
            // screen, and popping that reveals the advert.
            _uiGroup.PushScreen(_adScreen);
            _uiGroup.PushScreen(_upSellScreen);
            _uiGroup.PushScreen(_startScreen);

            _startScreen.ClickSound = "Click";
            _startScreen.OnStartPressed += new EventHandler(_startScreen_OnStartPressed);


            _fadeScreen.AfterDraw += new EventHandler<DrawEventArgs>(_fadeScreen_AfterDraw);
            _fadeScreen.Updating += new EventHandler<UpdateEventArgs>(_fadeScreen_Updating);

            _adScreen.AfterDraw += new EventHandler<DrawEventArgs>(_adScreen_AfterDraw);
            _adScreen.ProcessingInput += new EventHandler<InputEventArgs>(_adScreen_ProcessingInput);

            _upSellScreen.AfterDraw += new EventHandler<DrawEventArgs>(_upSellScreen_AfterDraw);
            _upSellScreen.ProcessingInput += new EventHandler<InputEventArgs>(_upSellScreen_ProcessingInput);
            _upSellScreen.Updating += new EventHandler<UpdateEventArgs>(_upSellScreen_Updating);

            _mainMenu = new MainMenu(game);
            _mainMenu.MenuItemSelected += new EventHandler<SelectedMenuItemArgs>(_mainMenu_MenuItemSelected);

            _optionsMenu = new OptionsMenu(game, this._uiGroup, this.SpriteBatch);

            _connectingScreen.BeforeDraw += new EventHandler<DrawEventArgs>(_connectingScreen_BeforeDraw);
        }



        /// <summary>
        /// The fade timer advances only through this handler, so the overlay stays fully black
        /// until the fade screen starts updating.
        /// </summary>
        private void _fadeScreen_Updating(object sender, UpdateEventArgs e)
        {

            _fadeTimer.Update(e.GameTime.ElapsedGameTime);
        }

        private void _fadeScreen_AfterDraw(object sender, DrawEventArgs e)
        {
            this.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The colour blends by the timer's fraction. For example, 1.5 s into the 3 s timer,
            // PercentComplete is 0.5 and the overlay is half-transparent black. At 1 it no longer
            // hides anything.
            this.SpriteBatch.Draw(_game.DummyTexture, e.Device.Viewport.Bounds, Color.Lerp(new Color(0f, 0f, 0f, 1f), new Color(0, 0, 0, 0), _fadeTimer.PercentComplete));
            this.SpriteBatch.End();
        }

        private void _upSellScreen_Updating(object sender, UpdateEventArgs e)
        {
            // Outside trial mode the UI stack is popped as soon as this screen updates, so a
            // full-version player moves past the upsell at once.
            if (!Guide.IsTrialMode)
            {
                _uiGroup.PopScreen();
                return;
            }
        }

        private void _upSellScreen_ProcessingInput(object sender, InputEventArgs e)
        {
            // Start opens the marketplace, Back puts the start screen back on top, and B pops this
            // screen to reveal the advert. The checks are independent, so buttons pressed in the
            // same frame each take effect.
            if (e.InputManager.ButtonsPressed.Start)
            {
                _game.ShowMarketPlace();
            }

            if (e.InputManager.ButtonsPressed.Back)
            {
                _uiGroup.PushScreen(_startScreen);
            }

            if (e.InputManager.ButtonsPressed.B)
            {
                _uiGroup.PopScreen();
            }
        }

        private void _upSellScreen_AfterDraw(object sender, DrawEventArgs e)
        {
            Rectangle TS = e.Device.Viewport.TitleSafeArea;
            float w = _UpSellImg.Width;
            float h = _UpSellImg.Height;

            // Centres the image at its native size on the title-safe centre. For example, a centre
            // of (640,360) and an 800x400 image give the rectangle (240,160,800,400).
            Rectangle dest = new Rectangle((int)(TS.Center.X - w / 2),
                (int)(TS.Center.Y - h / 2),
                (int)w,
                (int)h);

            SpriteBatch.Begin();
            SpriteBatch.Draw(_UpSellImg, dest, Color.White);
            SpriteBatch.End();
        }


        private void _adScreen_ProcessingInput(object sender, InputEventArgs e)
        {
            // Start leaves the game from the advert. Back stacks the upsell and start screens
            // above it again.
            if (e.InputManager.ButtonsPressed.Start)
            {
                _game.Exit();
            }

            if (e.InputManager.ButtonsPressed.Back)
            {
                _uiGroup.PushScreen(_upSellScreen);
                _uiGroup.PushScreen(_startScreen);
            }
        }


        private void _adScreen_AfterDraw(object sender, DrawEventArgs e)
        {
            Rectangle TS = e.Device.Viewport.TitleSafeArea;
            float w = _Advert.Width;
            float h = _Advert.Height;

            Rectangle dest = new Rectangle((int)(TS.Center.X - w / 2),
                (int)(TS.Center.Y - h / 2),
                (int)w,
                (int)h);

            SpriteBatch.Begin();
            SpriteBatch.Draw(_Advert, dest, Color.White);
            SpriteBatch.End();


        }

        private void _connectingScreen_BeforeDraw(object sender, DrawEventArgs e)
        {
            Rectangle TS = e.Device.Viewport.TitleSafeArea;

            string txt1 = "Connecting... Please Wait";
            Vector2 size1 = _largeFont.MeasureString(txt1);
            // Horizontally centred on half the title-safe width, one text height below its middle.
            // For example, width 1280 and a 400-pixel text give x = 440.
            Vector2 pos1 = new Vector2(TS.Width / 2 - (size1.X / 2), TS.Height / 2 + size1.Y);


            // The half-second timer is reset whenever it expires, so the text cycles from white to
            // menu blue twice a second.
            textFlashTimer.Update(e.GameTime.ElapsedGameTime);
            Color textFlashColor = Color.Lerp(Color.White, AWColors.MenuBlue, textFlashTimer.PercentComplete);

            if (textFlashTimer.Expired)
            {
                textFlashTimer.Reset();
            }

            SpriteBatch.Begin();
            DrawingTools.DrawOutlinedText(SpriteBatch, _largeFont, txt1, pos1,
                textFlashColor, Color.Black, 1);
            SpriteBatch.End();

        }

        #endregion

        #region Session Stuff

        OneShotTimer textFlashTimer = new OneShotTimer(TimeSpan.FromSeconds(.5), true);

        /// <summary>
        /// Shows the connecting screen and asks the game to host. Success starts play. Failure
        /// leaves the session and returns to the start screen if nobody is signed in, otherwise to
        /// the main menu with an error dialog.
        /// </summary>
        private void HostGame(bool local)
        {
            _uiGroup.PushScreen(_connectingScreen);

            _game.HostGame(local, delegate(bool result)
            {
                if (result)
                {
                    _game.StartGame();
                }
                else
                {
                    _game.LeaveGame();
                    if (Screen.CurrentGamer == null)
                    {
                        PopToStartScreen();
                    }
                    else
                    {
                        PopToMainMenu(Screen.CurrentGamer, null);
                        ShowUIDialog("Error", "Error Connecting To Online Session", true);
                    }
                }
            });

        }

        /// <summary>
        /// Shared by invited and matchmade joins. Success starts play. Failure either tries the
        /// next queued session or gives up and hosts an online game.
        /// </summary>
        private void JoinCallback(bool success)
        {
            if (success)
            {
                _game.StartGame();
            }
            else
            {
                TimeSpan spent = DateTime.Now - connectStartTime;
                // Example: the fourth failed join leaves retries at 4, which is greater than 3, so
                // the game hosts. A failure 11 seconds after PlayOnline also hosts, whatever the
                // count.
                if (retries > 3 || spent > TimeSpan.FromSeconds(10))
                {
                    HostGame(false);
                }
                else
                {
                    TryNextSession();
                }
            }
        }

        public void JoinInvitedGame()
        {
            _uiGroup.PushScreen(_connectingScreen);
            // Retries and connectStartTime are not reset here, so a failed invited join is judged
            // by the values left from the last PlayOnline choice, or by their defaults if there
            // was none.
            _game.JoinInvitedGame(new SignedInGamer[] { Screen.CurrentGamer }, JoinCallback);
        }

        private void JoinGame(AvailableNetworkSession session)
        {
            // Each attempt pushes the connecting screen again, so repeated attempts can stack
            // several copies. The Pop methods unwind them.
            _uiGroup.PushScreen(_connectingScreen);

            _game.JoinGame(session, JoinCallback);
        }

        #endregion



        /// <summary>
        /// Restores the theme music and pops the UI stack down to the main menu. If the menu was
        /// not on the stack, it closes the save device, rebuilds the intro screens, reopens the
        /// device and pushes the menu before calling back. gamer must not be null, because its
        /// PlayerIndex is read.
        /// </summary>
        public void PopToMainMenu(SignedInGamer gamer, SuccessCallback callback)
        {
            _game.SetAudio(1, 0, 0);
            _game.PlayMusic("Theme");

            while (_uiGroup.CurrentScreen != _mainMenu && _uiGroup.CurrentScreen != null)
            {
                _uiGroup.PopScreen();
            }


            Screen.SelectedPlayerIndex = gamer.PlayerIndex;

            // An empty stack means the main menu was not found, so the save device opened for it
            // is closed here and reopened below.
            if (_uiGroup.CurrentScreen == null)
            {
                if (_game.SaveDevice != null)
                {
                    CloseSaveDevice();
                }
            }

            if (_uiGroup.CurrentScreen == null)
            {
                _uiGroup.PushScreen(_adScreen);
                _uiGroup.PushScreen(_upSellScreen);
                _uiGroup.PushScreen(_startScreen);
            }

            if (_game.SaveDevice == null)
            {
                // SetupSaveDevice works from Screen.CurrentGamer, not from the gamer argument.
                SetupSaveDevice(

                    delegate(bool success)
                    {

                        // Pushed above the start screen, whether the stack was rebuilt just now or
                        // already held it.
                        _uiGroup.PushScreen(_mainMenu);

                        if (callback != null)
                        {
                            callback(success);
                        }
                    });
            }
            else
            {
                // The main menu was already present with its save device open, so the callback
                // gets true without touching storage.
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
        /// <summary>
        /// Pops down to the start screen, or rebuilds the advert, upsell and start screens if the
        /// stack empties first. It also restarts the theme music.
        /// </summary>
        public void PopToStartScreen()
        {
            while (_uiGroup.CurrentScreen != _startScreen && _uiGroup.CurrentScreen != null)
            {
                _uiGroup.PopScreen();
            }

            if (_uiGroup.CurrentScreen == null)
            {
                _uiGroup.PushScreen(_adScreen);
                _uiGroup.PushScreen(_upSellScreen);
                _uiGroup.PushScreen(_startScreen);
            }

            _game.SetAudio(1, 0, 0);
            _game.PlayMusic("Theme");
        }



        /// <summary>
        /// Builds a dialog with the game's dialog image and small font, fixed paddings and click
        /// and popup sounds, and shows it on the UI group.
        /// </summary>
        public void ShowUIDialog(string title, string message, bool drawbehind)
        {
            DialogScreen dlg = new DialogScreen(
                title,
                message,
                null,
                false,
                _game.DialogScreenImage,
                _game._smallFont,
                drawbehind);
            dlg.TitlePadding = new Vector2(55, 15);
            dlg.DescriptionPadding = new Vector2(25, 35);
            dlg.ButtonsPadding = new Vector2(25, 20);
            dlg.ClickSound = "Click";
            dlg.OpenSound = "Popup";

            _uiGroup.ShowDialogScreen(dlg, null);
        }

        void _mainMenu_MenuItemSelected(object sender, SelectedMenuItemArgs e)
        {
            // Every main menu item's Tag must hold a MainMenuItems value, or this cast throws.
            MainMenuItems id = (MainMenuItems)e.MenuItem.Tag;
            switch (id)
            {
                case MainMenuItems.Redeem:
                    if (Guide.IsTrialMode)
                    {
                        _game.ShowMarketPlace();
                        break;
                    }
                    // Uses SelectedPlayerIndex.Value, so a player must already be selected.
                    Guide.BeginShowKeyboardInput(Screen.SelectedPlayerIndex.Value, "Enter Promo Code", "Enter Your Promotional Code...", "",
                        delegate(IAsyncResult result)
                        {
                            string codestr = Guide.EndShowKeyboardInput(result);
                            // EndShowKeyboardInput gives null when the player cancels, and in that
                            // case nothing else happens.
                            if (codestr != null)
                            {
                                // The Guide shows one dialog at a time, so the callback sleeps in
                                // 250 ms steps until the keyboard has closed before redeeming and
                                // showing a message box.
                                while (Guide.IsVisible)
                                {
                                    Thread.Sleep(250);
                                }
                                string err;
                                // Returns null on failure and puts the reason in err, which the
                                // Invalid Code box shows.
                                PromoCode code = _promoManager.Redeem(codestr, out err);
                                while (Guide.IsVisible)
                                {
                                    Thread.Sleep(250);
                                }
                                if (code != null)
                                {
                                    string title = "Code Redeemed";
                                    string message = "You Have Unlocked:\n\n" + code.Reward;
                                    Guide.BeginShowMessageBox(title, message, new string[] { "Ok" }, 0, MessageBoxIcon.None, delegate(IAsyncResult nresult) { }, null);
                                }
                                else
                                {
                                    string title = "Invalid Code";
                                    string message = "The code you entered is invalid.\n\n" + err;
                                    Guide.BeginShowMessageBox(title, message, new string[] { "Ok" }, 0, MessageBoxIcon.None, delegate(IAsyncResult nresult) { }, null);
                                }
                            }
                        }
                        ,
                        null);

                    break;
                case MainMenuItems.PlayOnline:

                    if (Guide.IsTrialMode)
                    {
                        _game.ShowMarketPlace();
                        break;
                    }

                    // Screen.CurrentGamer must be set here, because its privileges are read.
                    if (Screen.CurrentGamer.Privileges.AllowOnlineSessions)
                    {
                        _localGame = false;

                        // Both counters restart here, so JoinCallback measures retries and time
                        // from this choice.
                        connectStartTime = DateTime.Now;
                        retries = 0;
                        _game.GetNetworkSessions(
                            delegate(AvailableNetworkSessionCollection result)
                            {
                                List<AvailableNetworkSession> sessions = new List<AvailableNetworkSession>();
                                if (result != null)
                                {
                                    foreach (AvailableNetworkSession session in result)
                                    {
                                        // Sessions whose host gamertag is in the ban list are
                                        // never tried. For example, five results with one banned
                                        // host leave four in the queue.
                                        if (!_game.BanList.ContainsKey(session.HostGamertag))
                                        {
                                            sessions.Add(session);
                                        }
                                    }
                                }


                                // Shuffled so that joins do not follow the order in which the
                                // sessions came back.
                                ArrayTools.Randomize(sessions);

                                NetworkSessions = new Queue<AvailableNetworkSession>(sessions);
                                // A null or fully filtered result leaves the queue empty, so
                                // TryNextSession hosts at once.
                                TryNextSession();
                            });

                        // Pushed right after the request is issued, so the connecting screen
                        // covers the wait for session results.
                        _uiGroup.PushScreen(_connectingScreen);

                    }
                    else
                    {
                        ShowUIDialog("XBox Live Gold Account Required", "This gamer is not permitted to play online games, or is not signed into Xbox Live.\n\n Please sign in with a gamer that has privilages to play online, or play a local game.", true);
                    }
                    break;
                case MainMenuItems.PlayLocally:
                    _localGame = true;
                    HostGame(true);
                    break;
                case MainMenuItems.Purchase:
                    _game.ShowMarketPlace();
                    break;
                case MainMenuItems.Options:
                    _uiGroup.PushScreen(_optionsMenu);
                    break;
                case MainMenuItems.Quit:
                    // Pops the main menu itself, which leaves the start screen on top.
                    _uiGroup.PopScreen();
                    break;
                case MainMenuItems.Awards:
                    _achievementScreen = new AchievementScreen<AWPlayerStats>(
                        _game.AchievementManager, _game._myriadLarge, _game._myriadMed, _game.DummyTexture);
                    _achievementScreen.ClickSound = "Click";
                    _uiGroup.PushScreen(_achievementScreen);
                    break;
                case MainMenuItems.HighScores:
                    if (Guide.IsTrialMode)
                    {
                        _game.ShowMarketPlace();
                        break;
                    }
                    _uiGroup.PushScreen(new HighScoresScreen(_game));
                    break;
            }
        }

        /// <summary>
        /// Hosts an online game when the queue is empty. Otherwise it counts one more attempt and
        /// joins the next session, which reports back to JoinCallback.
        /// </summary>
        private void TryNextSession()
        {
            if (NetworkSessions.Count == 0)
            {
                HostGame(false);
                return;
            }

            retries++;

            AvailableNetworkSession session = NetworkSessions.Dequeue();
            JoinGame(session);
        }



        /// <summary>
        /// Without a signed-in, non-guest gamer, this asks for a single-pane sign-in. Otherwise it
        /// opens the save device and, behind a wait screen, loads the gamer's data before showing
        /// the main menu.
        /// </summary>
        void _startScreen_OnStartPressed(object sender, EventArgs e)
        {
            SignedInGamer gamer = Screen.CurrentGamer;
            if (gamer == null || gamer.IsGuest)
            {
                // ShowSignIn is skipped while the Guide is already visible, since only one Guide
                // screen can show at a time.
                if (!Guide.IsVisible)
                {
                    Guide.ShowSignIn(1, false);
                }
            }
            else
            {
                SetupSaveDevice(delegate(bool success)
                {
                    if (success)
                    {
                        WaitScreen.DoWait(_uiGroup, "Loading Player Info...", delegate()
                        {
                            // Checked before and after loading, because the gamer may sign out
                            // during the wait. The main menu is pushed only if someone is still
                            // signed in.
                            if (Screen.CurrentGamer != null)
                            {
                                // Passes the gamer captured when Start was pressed.
                                _game.SetupNewGamer(gamer, _game.SaveDevice);

                                if (Screen.CurrentGamer != null)
                                {
                                    _uiGroup.PushScreen(_mainMenu);
                                }
                            }
                        }, null);

                    }
                });
            }
        }
        /// <summary>
        /// Disposes the current per-player device and clears the reference, so a later null check
        /// sees no open device.
        /// </summary>
        private void CloseSaveDevice()
        {
            if (_game.SaveDevice != null)
            {
                _game.SaveDevice.Dispose();
                _game.SaveDevice = null;
            }
        }

        /// <summary>
        /// Opens the shared isolated-storage device and this gamer's device, both built from the
        /// MD5 hash of the gamertag plus a fixed suffix. If the gamer's storage is new, it moves
        /// any shared stats.sav file into it. It then reports through callback.
        /// </summary>
        private void SetupSaveDevice(SuccessCallback callback)
        {
            CloseSaveDevice();



            MD5HashProvider hasher = new MD5HashProvider();

            byte[] username = Encoding.UTF8.GetBytes(Screen.CurrentGamer.Gamertag + "1234ALWL");
            byte[] hashresult = hasher.Compute(username).Data;
            _game.GlobalSaveDevice = new IsolatedStorageSaveDevice(hashresult);
            // Read before GetPlayerISOSaveDevice, so it records whether this gamer's storage
            // existed before this call.
            bool existed = _game.GlobalSaveDevice.DoesPlayerStorageExist(Screen.CurrentGamer);
            _game.SaveDevice = _game.GlobalSaveDevice.GetPlayerISOSaveDevice(Screen.CurrentGamer, hashresult);

            if (!existed && _game.GlobalSaveDevice.FileExists("stats.sav"))
            {
                AWPlayerStats stats = new AWPlayerStats();
                AWHighScoresManager hsm = new AWHighScoresManager();

                try
                {
                    // Stats and then high scores are read in sequence from one stream. The save
                    // below writes them in the same order, so the two must stay in step.
                    _game.GlobalSaveDevice.Load("stats.sav", delegate(System.IO.Stream stream)
                    {
                        System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                        stats.Load(reader);
                        hsm.Load(reader);
                    });

                    _game.SaveDevice.Save("stats.sav", true, true, delegate(System.IO.Stream stream)
                    {
                        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
                        stats.Save(writer);
                        hsm.Save(writer);
                        writer.Flush();

                    });

                    // Reached only when both load and save succeed. Any exception skips the
                    // delete, so the shared file stays and the move is tried again for a gamer
                    // whose storage is new.
                    _game.GlobalSaveDevice.Delete("stats.sav");
                }
                catch
                {
                    //never mind...
                }
            }

            // In this method the callback always receives true, including when the stats move
            // failed.
            callback(true);
        }
    }
}
