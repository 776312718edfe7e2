/*
 * Runs the game as a whole: SecondaryLoad loads audio, fonts, sprites and avatar animations behind
 * a load screen and then hands control to the front end, and SetupNewGamer loads the chosen
 * gamer's saved stats, high scores and ban data. Once a network session is joined, OnGamerJoined
 * announces the local avatar, and the echo of that announcement in ProcessPlayerExistsMessage
 * builds the GameScreen and the local Player; remote players who announce themselves earlier wait
 * in holdingGround until then. OnMessage sends each incoming message, by its type, to a handler
 * that updates HUD points, PlayerStats, teams, the ban list or high scores. Update drives the
 * round timer, the music fade and the timed stat and high-score broadcasts. EndGame tears this
 * down, queues a background save and returns to the menus.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using DRARAVAN.Audio;
using DRARAVAN.AvatarWarfare.Weapons.Grenades;
using DRARAVAN.AvatarWarfare.Weapons;
using DRARAVAN.AvatarWarfare;
using DRARAVAN.AvatarWarfare.Net;
using DRARAVAN.Net;
using DRARAVAN.Drawing;
using DRARAVAN.Drawing.UI;
using DRARAVAN.Collections;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.AvatarWarfare.Environment;
using DRARAVAN.Input.InputState;
using DRARAVAN.IO.Storage;
using DRARAVAN.Drawing.Animation;
using DRARAVAN.AvatarWarfare.Weapons.Hologram;
using DRARAVAN.Security;
using DRARAVAN.Timers;
using DRARAVAN.AvatarWarfare.Achievements;
using DRARAVAN.Avatars;
using DRARAVAN.Threading;

#endregion

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class AvatarWarfareGame : DRARAVANGame
    {
        /// <summary>
        /// Gets the local player.
        /// </summary>
        /// <value>The local player.</value>
        public Player LocalPlayer
        {
            // Stays null until the echo of our own PlayerExistsMessage is handled in
            // ProcessPlayerExistsMessage, which assigns the Player built for the local gamer.
            get { return _localPlayer; }
        }

        /// <summary>
        /// Key passed to SecurityTools.DecryptData in ProcessAuthorData to decrypt the ban-list
        /// payload carried by AuthorData, whether it was loaded from disk or received in a
        /// BanListMessage.
        /// </summary>
        private static byte[] _banListKey = new byte[] {
            0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,
            0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,
            0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,
            0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
        };

        // The version number key used to assure the version is proper
        private static Version version = new Version(1, 0, 3);

        // Play normal speed
        public static TimeSpan GameTimeLength = TimeSpan.FromMinutes(11);

        /// <summary>
        /// Gets the game time left.
        /// </summary>
        /// <value>The game time left.</value>
        public TimeSpan GameTimeLeft
        {
            get
            {
                // Remaining round time is the timer's maximum minus its elapsed time, so with the
                // 11-minute GameTimeLength and 10 minutes 30 seconds elapsed it reports 30
                // seconds.
                return GameTimeTimer.MaxTime - GameTimeTimer.ElaspedTime;
            }
        }


        /// <summary>
        /// Written into the session's Version property when hosting and used as a search filter in
        /// GetNetworkSessions, so only sessions with the same value are listed. OnMessage also
        /// compares it against the session property on every message and ends the game on a
        /// mismatch.
        /// </summary>
        public const int NetworkVersion = 4;

        /// <summary>
        /// Holds the last accepted ban-list data. It is loaded from "authorData.adt" in
        /// LoadPlayerData or replaced by a newer version from a BanListMessage. While it is null,
        /// no BanListMessage is sent alongside the high scores.
        /// </summary>
        public AuthorData AuthorData;

        /// <summary>
        /// Music cue currently owned by PlayMusic; UpdateMusic fades it by lowering the Music
        /// category volume and stops it when the fade timer expires.
        /// </summary>
        public Cue ThemeCue;
        /// <summary>
        /// Static handle to the running game, assigned in the constructor and used by screens
        /// created later, such as the attract background pushed in EndGame.
        /// </summary>
        public static AvatarWarfareGame Instance;

        /// <summary>
        /// Recreated for each gamer in SetupNewGamer, after that gamer's stats have been loaded.
        /// </summary>
        public AWAchievementManager AchievementManager;

        /// <summary>
        /// Backs "stats.sav" (stats followed by high scores) and "authorData.adt" (ban data); it is
        /// used both on the game thread and from work items queued on TaskScheduler.
        /// </summary>
        public PlayerISOSaveDevice SaveDevice;
        public IsolatedStorageSaveDevice GlobalSaveDevice;

        /// <summary>
        /// Loaded once in SecondaryLoad along with the other shared textures.
        /// </summary>
        public Texture2D sniperScope;

        /// <summary>
        /// Null while in the menus. It is created when our own PlayerExistsMessage echo arrives and
        /// is cleared by EndGame. Its null state decides whether a newly announced remote player is
        /// added directly or parked in holdingGround.
        /// </summary>
        public GameScreen GameScreen;
        /// <summary>
        /// Created in SecondaryLoad; the invite, kick, sign-out and session-ended paths all route
        /// the UI through it, so those handlers assume SecondaryLoad has already run.
        /// </summary>
        public FrontEndScreen FrontEnd;

        /// <summary>
        /// All fonts are loaded from the Font folder in SecondaryLoad and remain null before then.
        /// </summary>
        public SpriteFont _nameTagFont;
        public SpriteFont _largeFont;
        public SpriteFont _largeSpaceFont;
        public SpriteFont _medSpaceFont;
        public SpriteFont _smallFont;
        public SpriteFont _medFont;
        public SpriteFont _systemFont;
        public SpriteFont _consoleFont;
        public SpriteFont _myriadLarge;
        public SpriteFont _myriadMed;
        public SpriteFont _menuDescriptionFont;
        public SpriteFont _medMenuFont;

        /// <summary>
        /// Backing field for LocalPlayer; SendNetworkUpdates sends no player updates while it is
        /// null.
        /// </summary>
        private Player _localPlayer;
        /// <summary>
        /// Filled in SetupNewGamer from the signed-in gamer and sent in every PlayerExistsMessage
        /// this game sends.
        /// </summary>
        public AvatarDescription _myAvatarDescription;
        /// <summary>
        /// Set in OnGamerJoined when the joining gamer is our local gamer. OnMessage drops every
        /// message while it is null, so no handler below runs before we have joined.
        /// </summary>
        public LocalNetworkGamer MyNetworkGamer;

        public Texture2D DialogScreenImage;
        public Texture2D Logo;

        /// <summary>
        /// Sprite sheets are loaded through the content pipeline as SpriteManager objects in
        /// SecondaryLoad.
        /// </summary>
        public SpriteManager _uiSprites;
        public SpriteManager _largeuiSprites;
        public SpriteManager _dxtIconSprites;

        /// <summary>
        /// Selects the work done in Update: InMenus suppresses high-score broadcasts, Playing and
        /// ReadyToRespawn run the round and stats timers, and Review updates the summary screen.
        /// OnGamerJoined sets ReadyToRespawn and EndGame resets it to InMenus.
        /// </summary>
        public GameState CurrentGameState;
        /// <summary>
        /// Read from the session's GameMode property when we join. It is switched by
        /// FreeForAllGameMessage and TeamAssignmentMessage, and by the host in
        /// ProcessPlayerExistsMessage once enough gamers are present.
        /// </summary>
        public GameMode GameMode;

        /// <summary>
        /// Categories are fetched by name in SecondaryLoad; SetVolume on a category affects every
        /// cue routed to it, which is how music and ambience volumes are controlled.
        /// </summary>
        public AudioCategory MusicSounds;
        public AudioCategory MenuSounds;
        public AudioCategory EarRingSound;
        public AudioCategory DefaultSounds;
        public AudioCategory DaySounds;
        public AudioCategory NightSounds;
        public AudioCategory CaveSounds;

        /// <summary>
        /// The three ambient loops are started lazily by SetAudio and are then left playing; their
        /// loudness is controlled only through the Day, Night and Cave categories.
        /// </summary>
        public Cue DayCue;
        public Cue NightCue;
        public Cue CaveCue;

        /// <summary>
        /// Reset to false when the local player is placed at a spawn point in
        /// ProcessPlayerExistsMessage.
        /// </summary>
        public bool GameStarted;
        public bool DrawingReflection;

        /// <summary>
        /// Round-end music. Update starts a new instance only when none exists or the previous one
        /// has stopped and is not preparing.
        /// </summary>
        private Cue _gameOverMusicCue;

        /// <summary>
        /// One-shot requests consumed by the next SendNetworkUpdates call, which sends the state or
        /// points message once and clears the flag. Both are raised when a newly joined remote
        /// player asks for a response.
        /// </summary>
        public bool SendStateMessage;
        public bool SendPointsMessage;

        /// <summary>
        /// Keyed by gamertag; entries are only added, in ProcessAuthorData, and nothing here
        /// removes them. The host kicks joining gamers found here, and incoming high-score lists
        /// are stripped of these names.
        /// </summary>
        public Dictionary<string, bool> BanList = new Dictionary<string, bool>();

        /// <summary>
        /// When a new player announces itself and the session holds at least this many gamers, the
        /// host switches the session to team deathmatch.
        /// </summary>
        private int _gamersToStartTeamDeathMatch = 8;

        /// <summary>
        /// When a gamer leaves and the session holds this many gamers or fewer, the host switches
        /// back to free-for-all. Counts of 6 and 7 cause no switch in either direction, so the mode
        /// does not flip back and forth as single players come and go near one threshold.
        /// </summary>
        private int _gamersToGoBackToFreeForAll = 5;

        /// <summary>
        /// Delegate declaration for network session
        /// </summary>
        public delegate void GotSessionsCallback(AvailableNetworkSessionCollection sessions);

        /// <summary>
        /// Used as indices into SessionProperties; as plain enum members Version is 0 and GameMode
        /// is 1, so reordering them would change which property slot each value is stored in.
        /// </summary>
        public enum NetworkProps
        {
            Version,
            GameMode
        }

        /// <summary>
        /// Returns which frame number we are on (used in updating the player's avatar and sending messages)
        /// </summary>
        private int _currentFrameNumber;
        
        /// <summary>
        /// Used to store and manage your player's stats
        /// </summary>
        public AWPlayerStats PlayerStats = new AWPlayerStats();

        /// <summary>
        /// When this timer expires, we will send our player's stats (through a message) to other players
        /// </summary>
        private OneShotTimer SendPlayerStatsTimer = new OneShotTimer(TimeSpan.FromMinutes(2));

        /// <summary>
        /// Stores a list of new or setup players in the game that we should send our local high scores to
        /// </summary>
        private List<NetworkGamer> SendHighScoresTo = new List<NetworkGamer>();

        /// <summary>
        /// Defines a high score list and manages high scores for this game
        /// </summary>
        public AWHighScoresManager HighScores = new AWHighScoresManager();

        /// <summary>
        /// Installed as SoundManager.ActiveListener at the start of SecondaryLoad.
        /// </summary>
        public AudioListener Listener = new AudioListener();

        /// <summary>
        /// These are the controller button mappings
        /// </summary>
        public AWControllerMapping _controllerMapping = new AWControllerMapping();

        /// <summary>
        /// Passed to Thread.SetProcessorAffinity in SaveDataInternal, so the background save runs
        /// on the hardware thread listed here.
        /// </summary>
        public static readonly int[] SaveProcessorAffinity = new int[] { 5 };

        
        /// <summary>
        /// Carries the stats to save through the single state object accepted by
        /// TaskScheduler.QueueUserWorkItem into SaveDataInternal.
        /// </summary>
        class SaveDataInfo
        {
            public AWPlayerStats PlayerStats;
        }
        /// <summary>
        /// Used for the high-score send delays; Random.Next(30, 90) excludes its upper bound, so
        /// each delay is between 30 and 89 whole seconds.
        /// </summary>
        Random rand = new Random();

        /// <summary>
        /// Round timer, advanced only while playing. EndGame replaces it with a fresh timer so the
        /// next round starts with the full GameTimeLength.
        /// </summary>
        public OneShotTimer GameTimeTimer = new OneShotTimer(GameTimeLength);

        private List<string> _topGamers = new List<string>();

        /// <summary>
        /// Length of the music fade started by FadeMusic; UpdateMusic advances it and stops the
        /// theme when it expires.
        /// </summary>
        private OneShotTimer musicFadeTimer = new OneShotTimer(TimeSpan.FromSeconds(3));
        private bool _fadeMusic = false;

        /// <summary>
        /// Serialises saves. SaveDataInternal takes it and then calls SavePlayerStats, which takes
        /// it again on the same thread; C# lock is re-entrant, so this nesting does not block.
        /// </summary>
        object saveLock = new object();

        /// <summary>
        /// Parent entity used as a waiting area for remote Player objects that announce themselves
        /// before our GameScreen exists. It is always accessed under a lock on itself and is
        /// drained when our own echo builds the GameScreen.
        /// </summary>
        Entity holdingGround = new Entity();
        /// <summary>
        /// Consulted in team mode when a remote player announces itself: a gamer found in either
        /// list is removed from it and given that team. StartGame clears both lists.
        /// </summary>
        public List<Gamer> Team1GamersToRegister = new List<Gamer>();
        public List<Gamer> Team2GamersToRegister = new List<Gamer>();

        /// <summary>
        /// True while SaveDataInternal is running. SaveData checks it and returns without queueing
        /// another save.
        /// </summary>
        bool _saving = false;

        /// <summary>
        /// Called when the game is starting
        /// </summary>
        public AvatarWarfareGame()
            : base(false, version)
        {
            // Assigned before anything else so that objects created from here on can reach the
            // game through Instance.
            Instance = this;
            StartGamerServices();
            // With variable time steps, Update runs once per frame and all timers here advance by
            // ElapsedGameTime, so they still track real time. PauseDuringGuide false keeps Update
            // and the network session running while the Guide is open.
            IsFixedTimeStep = false;
            PauseDuringGuide = false;
        }

        // Time to send first highscore message
        OneShotTimer SendFirstHighScoresMessageTimer = new OneShotTimer(TimeSpan.Zero);
        // Time to send next round of highscores to people in SendHighScoresTo list
        OneShotTimer SendHighScoresMessageTimer = new OneShotTimer(TimeSpan.Zero);
        /// <summary>
        /// Loads the secondary content items for this game
        /// </summary>
        protected override void SecondaryLoad()
        {
            // Load all game content
            SoundManager.ActiveListener = Listener;
            // The sound bank must be loaded before GetCatagory can return the categories used
            // below.
            SoundManager.Instance.Load("Sounds");
            
            MusicSounds = SoundManager.Instance.GetCatagory("Music");
            EarRingSound = SoundManager.Instance.GetCatagory("EarRing");
            MenuSounds = SoundManager.Instance.GetCatagory("Menu");
            DefaultSounds = SoundManager.Instance.GetCatagory("Default");

            DaySounds = SoundManager.Instance.GetCatagory("AmbientDay");
            NightSounds = SoundManager.Instance.GetCatagory("AmbientNight");
            CaveSounds = SoundManager.Instance.GetCatagory("AmbientCave");

            // The load screen is pushed before the heavy loading so it is shown during it; the
            // wait loop further down keeps it up until it reports Finished.
            Texture2D loadscreen = Content.Load<Texture2D>("UI\\Screens\\LoadScreen");
            LoadScreen ls = new LoadScreen(loadscreen);
            ScreenManager.PushScreen(ls);
            PlayMusic("Theme");
            // Starts the three ambient loops with day at full volume and night and cave silent,
            // and sets reverb to the plain Mountains preset.
            SetAudio(1, 0, 0);

            ControllerImages.Load(Content);

            string root = "Font\\";

            _consoleFont = Content.Load<SpriteFont>(root + "ConsoleFont");
            _largeFont = Content.Load<SpriteFont>(root + "LargeFont");
            _largeSpaceFont = Content.Load<SpriteFont>(root + "LargeSpaceFont");
            _medSpaceFont = Content.Load<SpriteFont>(root + "MediumSpaceFont");
            _smallFont = Content.Load<SpriteFont>(root + "SmallFont");
            _medFont = Content.Load<SpriteFont>(root + "MedFont");
            _systemFont = Content.Load<SpriteFont>(root + "System");
            _nameTagFont = Content.Load<SpriteFont>(root + "NameTagFont");

            _myriadLarge = Content.Load<SpriteFont>(root + "MyriadLarge");
            _myriadMed = Content.Load<SpriteFont>(root + "MyriadMedium");
            _menuDescriptionFont = Content.Load<SpriteFont>(root + "MenuDescriptionFont");
            // Overrides the font's own line spacing so multi-line menu descriptions use a fixed
            // 28-pixel spacing.
            _menuDescriptionFont.LineSpacing = 28;
            _medMenuFont = Content.Load<SpriteFont>(root + "MedMenuFont");
            DialogScreenImage = Content.Load<Texture2D>("UI\\DialogBack");

            _uiSprites = Content.Load<SpriteManager>("UI\\SpriteSheet");
            _dxtIconSprites = Content.Load<SpriteManager>("UI\\Icons\\DXTIcons");
            _largeuiSprites = Content.Load<SpriteManager>("UI\\LargeSpriteSheet");

            sniperScope = Content.Load<Texture2D>("Weapons\\sniperscope");

            Logo = Content.Load<Texture2D>("UI\\Logo");

            // Load common attract idle animation clips
            AvatarAnimationManager.Instance.RegisterAnimation("AttractSitPose", Content.Load<AnimationClip>("AvatarAnimation\\Helo_Avatar_Sitting"), true);

            // Animation names are the lookup keys used wherever clips are played, so renaming a
            // key string here breaks those lookups. "Die" below is the only registration in this
            // method that passes false as the third argument.
            AvatarAnimationManager.Instance.RegisterAnimation("AttractFidget", Content.Load<AnimationClip>("AvatarAnimation\\Helo_Avatar_Fidget"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractReload", Content.Load<AnimationClip>("AvatarAnimation\\Helo_Avatar_Reload"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractShoot", Content.Load<AnimationClip>("AvatarAnimation\\Helo_Avatar_Shoot"), true);

            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose1", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose01"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose2", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose02"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose3", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose03"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose4", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose04"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose5", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose05"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose6", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose06"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose7", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose07"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose8", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose08"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose9", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose09"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose10", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose10"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose11", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose11"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose12", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose12"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose13", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose13"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose14", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose14"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose15", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose15"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractPose16", Content.Load<AnimationClip>("AvatarAnimation\\Intro_pose16"), true);

            // Load all idle and action avatar animation clips
            AvatarAnimationManager.Instance.RegisterAnimation("Sitting", Content.Load<AnimationClip>("AvatarAnimation\\Sitting"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("Wave", Content.Load<AnimationClip>("AvatarAnimation\\Wave"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("Run", Content.Load<AnimationClip>("AvatarAnimation\\Run"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("Walk", Content.Load<AnimationClip>("AvatarAnimation\\Walk"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("Die", Content.Load<AnimationClip>("AvatarAnimation\\Faint"), false);
            AvatarAnimationManager.Instance.RegisterAnimation("AttractAssaultShoot", Content.Load<AnimationClip>("AvatarAnimation\\AssaultShoot"), true);
            // These overloads add a bone array after the looping flag; how the listed bones limit
            // or root the clip is decided inside AvatarAnimationManager.
            AvatarAnimationManager.Instance.RegisterAnimation("Grenade_Reset", Content.Load<AnimationClip>("AvatarAnimation\\Grenade_Reset"), true, new AvatarBone[] { AvatarBone.CollarLeft });
            AvatarAnimationManager.Instance.RegisterAnimation("Grenade_Throw", Content.Load<AnimationClip>("AvatarAnimation\\Grenade_Throw"), true, new AvatarBone[] { AvatarBone.CollarLeft });
            AvatarAnimationManager.Instance.RegisterAnimation("Grenade_Cook", Content.Load<AnimationClip>("AvatarAnimation\\Grenade_Cook"), true, new AvatarBone[] { AvatarBone.CollarLeft });
            AvatarAnimationManager.Instance.RegisterAnimation("GenericIdle", Content.Load<AnimationClip>("AvatarAnimation\\GenericIdle"), true, new AvatarBone[] { AvatarBone.CollarRight });
            AvatarAnimationManager.Instance.RegisterAnimation("GenericUse", Content.Load<AnimationClip>("AvatarAnimation\\Melee_Punch"), true, new AvatarBone[] { AvatarBone.CollarLeft });
            AvatarAnimationManager.Instance.RegisterAnimation("GenericWalk", Content.Load<AnimationClip>("AvatarAnimation\\GenericWalk"), true, new AvatarBone[] { AvatarBone.CollarRight });
            AvatarAnimationManager.Instance.RegisterAnimation("FistIdle", Content.Load<AnimationClip>("AvatarAnimation\\FPSIdle"), true, new AvatarBone[] { AvatarBone.BackUpper });
            AvatarAnimationManager.Instance.RegisterAnimation("FistUse", Content.Load<AnimationClip>("AvatarAnimation\\FPSPick"), true, new AvatarBone[] { AvatarBone.BackUpper });
            AvatarAnimationManager.Instance.RegisterAnimation("FistWalk", Content.Load<AnimationClip>("AvatarAnimation\\FPSWalk"), true, new AvatarBone[] { AvatarBone.BackUpper });
            AvatarAnimationManager.Instance.RegisterAnimation("Stand", Content.Load<AnimationClip>("AvatarAnimation\\Stand0"), true);
            AvatarAnimationManager.Instance.RegisterAnimation("IdleHead", Content.Load<AnimationClip>("AvatarAnimation\\MaleIdleLookAround"), true, new AvatarBone[] { AvatarBone.Neck });

            // Tilt is the only registration here that passes a second bone array in addition to
            // the first.
            AvatarAnimationManager.Instance.RegisterAnimation("Tilt", Content.Load<AnimationClip>("AvatarAnimation\\Tilt"), true, new AvatarBone[] { AvatarBone.BackLower }, new AvatarBone[] { AvatarBone.CollarRight, AvatarBone.CollarLeft });

            // Gun types are set up before the front end and game screen are constructed.
            GunClass.Initialize();
            FrontEnd = new FrontEndScreen(this);
            // The objects created here and below are not kept; only the side effects of their
            // constructors matter.
            new GameScreen();

            new Grenade();
            new Bullet();
            new World();

            // Wait for all smart ptr rendertargets to render
            GC.Collect();
            // After the forced collection the method blocks, polling every 50 ms, until the load
            // screen reports Finished, so the front end never appears over an unfinished load
            // screen.
            GC.WaitForPendingFinalizers();
            Thread.Sleep(50);

            while (!ls.Finished)
            {
                Thread.Sleep(50);
            }

            // The load screen is popped before the front end is pushed, so the front end becomes
            // the current screen.
            ScreenManager.PopScreen();
            ScreenManager.PushScreen(FrontEnd);

            // The load screen texture is disposed only after the screen that draws it has been
            // removed.
            loadscreen.Dispose();

            // Subscribed only after FrontEnd exists, because the invite handler uses FrontEnd
            // immediately.
            NetworkSession.InviteAccepted += new EventHandler<InviteAcceptedEventArgs>(NetworkSession_InviteAccepted);

            // The base step runs last, after every asset and screen above is in place.
            base.SecondaryLoad();
        }

        /// <summary>
        /// Fades the music.
        /// </summary>
        public void FadeMusic()
        {
            // Only arms the fade. UpdateMusic does the work each frame, and PlayMusic cancels the
            // fade by clearing the flag.
            _fadeMusic = true;
            musicFadeTimer.Reset();
        }

        /// <summary>
        /// Plays the music.
        /// </summary>
        /// <param name="cueName">Name of the cue.</param>
        public void PlayMusic(string cueName)
        {
            _fadeMusic = false;
            // A cue that is still playing is stopped at once and dropped. After this block
            // ThemeCue is either null or not playing, so the check below always passes and a new
            // instance of cueName is started.
            if (ThemeCue != null && ThemeCue.IsPlaying)
            {
                ThemeCue.Stop(AudioStopOptions.Immediate);
                ThemeCue = null;
            }
            if (ThemeCue == null || !ThemeCue.IsPlaying)
            {
                ThemeCue = SoundManager.Instance.PlayInstance(cueName);
            }

            // Restores the saved music volume, undoing any partial fade left on the Music
            // category.
            MusicSounds.SetVolume( PlayerStats.musicVolume);
        }

        /// <summary>
        /// Updates the music.
        /// </summary>
        /// <param name="time">The time.</param>
        public void UpdateMusic(GameTime time)
        {
            // Does nothing unless a fade is armed and the theme is still playing; a theme that has
            // already ended leaves the fade timer untouched.
            if (_fadeMusic && ThemeCue.IsPlaying)
            {
                musicFadeTimer.Update(time.ElapsedGameTime);

                if (musicFadeTimer.Expired)
                {
                    // When the fade expires the cue is stopped, but the category volume stays at
                    // its last faded value until PlayMusic or LoadPlayerData sets it again.
                    if (ThemeCue.IsPlaying)
                    {
                        ThemeCue.Stop(AudioStopOptions.Immediate);
                    }
                }
                else
                {
                    // The fade subtracts the timer's PercentComplete from the saved volume and
                    // clamps at zero; for example, a volume of 0.8 with PercentComplete at 0.5
                    // gives 0.3, and anything that would go below zero is held at 0.
                    float vol = PlayerStats.musicVolume - musicFadeTimer.PercentComplete;
                    if( vol < 0 )
                    {
                        vol = 0;
                    }
                    MusicSounds.SetVolume(vol);
                }
            }
        }

        /// <summary>
        /// Sets the audio.
        /// </summary>
        /// <param name="day">The day.</param>
        /// <param name="night">The night.</param>
        /// <param name="cave">The cave.</param>
        public void SetAudio(float day, float night, float cave)
        {
            // Each ambient loop is started only on the first call; later calls only change the
            // category volumes and the reverb.
            if (DayCue == null)
            {
                DayCue = SoundManager.Instance.PlayInstance("Ambient");
            }
            if (NightCue == null)
            {
                NightCue = SoundManager.Instance.PlayInstance("Crickets");
            }
            if (CaveCue == null)
            {
                CaveCue = SoundManager.Instance.PlayInstance("Drips");
            }

            

            DaySounds.SetVolume(day);
            NightSounds.SetVolume(night);
            CaveSounds.SetVolume(cave);

            // Reverb starts from the Mountains preset and is blended toward Cave using the cave
            // level as the blend weight, so the reverb follows the same value that sets the cave
            // ambience volume.
            ReverbSettings reverb = ReverbSettings.Mountains;
            reverb.Blend(ReverbSettings.Cave, cave);
            SoundManager.Instance.ReverbSettings = reverb;
        }

        public void StartGame()
        {
            // Clears pending team registrations so gamers queued for an earlier round are not
            // given teams in the next one.
            Team1GamersToRegister.Clear();
            Team2GamersToRegister.Clear();
        }

        /// <summary>
        /// Shows the invite dialog
        /// </summary>
        /// <param name="full">if true, include friends list</param>
        public void ShowInvite(bool full)
        {
            // Invites are offered only to gamers who are not guests and whose communication
            // privilege is not Blocked.
            SignedInGamer gamer = Screen.CurrentGamer;
            if (gamer.Privileges.AllowCommunication != GamerPrivilegeSetting.Blocked && gamer.IsGuest == false)
            {
                // Any exception from the Guide, including a missing SelectedPlayerIndex, is
                // swallowed, so a failed invite simply shows nothing.
                try
                {
                    if (full)
                    {
                        FriendCollection friends = Screen.CurrentGamer.GetFriends();
                        Guide.ShowGameInvite(Screen.SelectedPlayerIndex.Value, friends);
                    }
                    else
                    {
                        Guide.ShowGameInvite(Screen.SelectedPlayerIndex.Value, null);
                    }
                }
                catch
                {
                }
            }
        }

        private void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs e)
        {
            // The accepting controller becomes the selected player before any screen change, so
            // the code that follows acts for that gamer.
            Screen.SelectedPlayerIndex = e.Gamer.PlayerIndex;

            // Trial players are sent to the marketplace and do not join the invited game.
            if (Guide.IsTrialMode)
            {
                ShowMarketPlace();
            }
            else
            {
                // Any running session is ended first, which also queues a save of the current
                // stats.
                if (CurrentNetworkSession != null)
                {
                    EndGame();
                }

                // Pop out of everything
                FrontEnd.PopToMainMenu(e.Gamer, delegate(bool success)
                    {
                        if (success)
                        {
                            // Player data is loaded under a wait screen and the join starts only
                            // after that completes, so the avatar description and stats are ready
                            // before OnGamerJoined sends them.
                            WaitScreen.DoWait(FrontEnd._uiGroup, "Loading Player Info...", delegate { SetupNewGamer(e.Gamer, SaveDevice); }, delegate { FrontEnd.JoinInvitedGame(); });
                        }
                    });
            }
        }

        /// <summary>
        /// Checks if the network session is online
        /// </summary>
        /// <returns></returns>
        public bool IsOnlineGame
        {
            get
            {
                // Only PlayerMatch sessions count as online; SystemLink sessions created by
                // HostGame(true, ...) report false.
                return CurrentNetworkSession != null && CurrentNetworkSession.SessionType == NetworkSessionType.PlayerMatch;
            }
        }

        /// <summary>
        /// Loads the player's data
        /// </summary>
        public void LoadPlayerData()
        {
            // Stats and high scores are read into fresh objects and committed only after the
            // gamertag check passes. A missing file, a read error or a mismatch falls through to
            // the catch, which leaves HighScores as it was and starts new stats for the current
            // gamer.
            try
            {
                AWPlayerStats ps = new AWPlayerStats();
                ps.GamerTag = Screen.CurrentGamer.Gamertag;
                AWHighScoresManager hsm = new AWHighScoresManager();
                // Stats are read before high scores from the same stream, which must match the
                // write order in SavePlayerStats.
                SaveDevice.Load("stats.sav", delegate(System.IO.Stream stream)
                {
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    ps.Load(reader);
                    hsm.Load(reader);
                });

                // A save belonging to a different gamertag is rejected by throwing into the catch
                // below.
                if (ps.GamerTag != Screen.CurrentGamer.Gamertag)
                {
                    throw new Exception("Stats Error");
                }

                HighScores = hsm;

                PlayerStats = ps;
            }
            catch (Exception)
            {
                PlayerStats = new AWPlayerStats();
                PlayerStats.GamerTag = Screen.CurrentGamer.Gamertag;
            }

            try
            {
                // The ban data is processed before AuthorData is replaced, so if decryption or
                // parsing throws, the previous AuthorData stays in place and the error is ignored.
                AuthorData data = new AuthorData();
                SaveDevice.LoadRaw("authorData.adt", delegate(System.IO.Stream stream)
                {
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
                    data.Read(reader);
                });

                ProcessAuthorData(data.Data);
                AuthorData = data;
            }
            catch (Exception)
            {
            }
          

            // Get the volume settings
            MusicSounds.SetVolume(PlayerStats.musicVolume);


            // Make sure we have a high score list with at least our score on it
            if (HighScores.Scores.Count == 0)
            {
                // A gamer with no stored high scores starts with a one-entry list holding their
                // own stats.
                HighScores.Scores.Add(PlayerStats);
            }
        }

        public void ProcessAuthorData(byte[] data)
        {
            // The decrypted payload is an Int32 count followed by that many length-prefixed
            // strings read with BinaryReader.ReadString. Each gamertag is added to BanList and
            // removed from HighScores. A truncated payload makes the reader throw, which both
            // callers catch.
            byte[] decrypted = SecurityTools.DecryptData(_banListKey, data);

            System.IO.MemoryStream stream = new System.IO.MemoryStream(decrypted);
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            int bancount = reader.ReadInt32();
            for (int i = 0; i < bancount; ++i)
            {
                string gamer = reader.ReadString();
                BanList[gamer] = true;
                HighScores.DeleteGamer(gamer);
            }
        }

        /// <summary>
        /// Saves a the current players stats
        /// </summary>
        /// <param name="playerStats">The player stats.</param>
        public void SavePlayerStats(AWPlayerStats playerStats)
        {
            // Skipped when no gamer is signed in or the gamer is a guest. The stats and then the
            // high scores are written into the same stream, in the order LoadPlayerData reads them
            // back.
            lock (saveLock)
            {
                if (Screen.CurrentGamer != null && !Screen.CurrentGamer.IsGuest)
                {
                    SaveDevice.Save("stats.sav", true, true, delegate(System.IO.Stream stream)
                    {
                        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
                        playerStats.Save(writer);
                        HighScores.Save(writer);
                        writer.Flush();
                    });
                }
            }
        }

        /// <summary>
        /// Saves player data
        /// </summary>
        public void SaveData()
        {
            // Returns without saving while a background save is already running or when there is
            // no HUD, which is the case whenever GameScreen is null.
            if (_saving)
            {
                return;
            }
            SaveDataInfo sdi = new SaveDataInfo();

            if (GameScreen == null || GameScreen.HUD == null)
            {
                return;
            }

            sdi.PlayerStats = PlayerStats;

            // The actual write happens on a TaskScheduler work item, so the caller does not wait
            // for storage.
            TaskScheduler.QueueUserWorkItem(SaveDataInternal, sdi);
        }

        public void SendPlayerStatsMessage()
        {
            // Sent on each expiry of the two-minute stats timer in Update; receivers merge it into
            // their high scores in ProcessPlayerStatsMessage.
            PlayerStatsMessage.Send(MyNetworkGamer, PlayerStats);
        }

        /// <summary>
        /// This is the internal save data thread function
        /// </summary>
        /// <param name="state">The state.</param>
        public void SaveDataInternal(object state)
        {
            // Runs on a worker thread. The lock keeps this save from overlapping a direct
            // SavePlayerStats call, and the finally block clears _saving even when the save
            // throws, because errors are swallowed.
            SaveDataInfo sdi = (SaveDataInfo)state;
            lock (saveLock)
            {
                try
                {
                    _saving = true;

                    // Pins this worker to the hardware thread listed in SaveProcessorAffinity
                    // before writing.
                    Thread.CurrentThread.SetProcessorAffinity(SaveProcessorAffinity);
                    SavePlayerStats(sdi.PlayerStats);
                    
                    // Flush follows the stats write so the save device commits the data before the
                    // work item ends.
                    SaveDevice.Flush();
                }
                catch
                {
                }
                finally
                {
                    _saving = false;
                }
            }

        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Play background music
            UpdateMusic(gameTime);


            // High-score and ban-list broadcasts run only outside the menus, which means only
            // while in a session.
            if (CurrentGameState != GameState.InMenus)
            {
                // The first broadcast timer is created with a 30–89 second delay when our echo
                // arrives. On the frame it expires, the high scores, plus AuthorData when one is
                // held, are sent once to the whole session.
                if (!SendFirstHighScoresMessageTimer.Expired)
                {
                    SendFirstHighScoresMessageTimer.Update(gameTime.ElapsedGameTime);
                    if (SendFirstHighScoresMessageTimer.Expired)
                    {
                        HighScoreMessage.Send(MyNetworkGamer, HighScores);
                        if (AuthorData != null)
                        {
                            BanListMessage.Send(MyNetworkGamer, AuthorData);
                        }
                    }
                }

                // Serves the per-gamer queue filled in ProcessPlayerExistsMessage. On expiry,
                // entries are popped from the front and gamers who have left are skipped. For
                // example, with the queue [A, B, C] and A gone, B is sent the scores, C stays
                // queued and the timer is rearmed for one second.
                if (!SendHighScoresMessageTimer.Expired )
                {
                    SendHighScoresMessageTimer.Update(gameTime.ElapsedGameTime);
                    if (SendHighScoresMessageTimer.Expired)
                    {
                        NetworkGamer gamer = SendHighScoresTo[0];
                        SendHighScoresTo.RemoveAt(0);

                        while (!CurrentNetworkSession.RemoteGamers.Contains(gamer) && SendHighScoresTo.Count > 0)
                        {
                            gamer = SendHighScoresTo[0];
                            SendHighScoresTo.RemoveAt(0);
                        }

                        // If the last gamer popped has already left, nothing is sent and the timer
                        // is not rearmed; a new delay is started the next time a player is queued.
                        if (CurrentNetworkSession.RemoteGamers.Contains(gamer))
                        {
                            HighScoreMessage.Send(MyNetworkGamer, gamer, HighScores);
                            if (AuthorData != null)
                            {
                                BanListMessage.Send(MyNetworkGamer, gamer, AuthorData);
                            }
                            if (SendHighScoresTo.Count > 0)
                            {
                                SendHighScoresMessageTimer = new OneShotTimer(TimeSpan.FromSeconds(1));
                            }
                        }
                    }
                }
            }

            // The round clock and the stats broadcast advance only while in the game proper, not
            // in the menus or the review.
            if (CurrentGameState == GameState.Playing || CurrentGameState == GameState.ReadyToRespawn)
            {
                if (!GameTimeTimer.Expired)
                {
                    GameTimeTimer.Update(gameTime.ElapsedGameTime);

                    // Round-end music starts once 25 seconds or less remain, which is after 10
                    // minutes 35 seconds of an 11-minute round. It is started again if it finishes
                    // before the timer expires.
                    if ((GameTimeTimer.MaxTime.TotalSeconds - GameTimeTimer.ElaspedTime.TotalSeconds) <= 25)
                    {
                        if (_gameOverMusicCue == null || (!_gameOverMusicCue.IsPlaying && !_gameOverMusicCue.IsPreparing))
                        {
                            MusicSounds.SetVolume(PlayerStats.musicVolume);
                            _gameOverMusicCue = SoundManager.Instance.PlayInstance("RoundEnd");
                        }
                    }
                }
                else if (LocalPlayer.Gamer.IsHost)
                {
                    GameScreen.SummaryScreen.Timer = new OneShotTimer(SummaryScreen.SummaryTime);
                    GameScreen.HUD.EndRound();
                    GameStateMessage.Send((LocalNetworkGamer)LocalPlayer.Gamer);
                }

                SendPlayerStatsTimer.Update(gameTime.ElapsedGameTime);
                // Every two minutes of play the local stats are broadcast and the timer restarts.
                if (SendPlayerStatsTimer.Expired)
                {
                    SendPlayerStatsMessage();
                    SendPlayerStatsTimer.Reset();
                }
            }
            else if (CurrentGameState == GameState.Review)
            {
                // During the review the summary screen is updated instead of the round timers.
                GameScreen.SummaryScreen.UpdateReview(gameTime);
            }

            base.Update(gameTime);
        }

        protected override void OnGamerJoined(NetworkGamer gamer)
        {
            // Only the first local gamer is used; the session is treated as having one local
            // player.
            LocalNetworkGamer lg = CurrentNetworkSession.LocalGamers[0];
            Console.WriteLine("Player Joined: " + gamer.Gamertag );
            // For our own gamer: record it, enter ReadyToRespawn, adopt the session's current game
            // mode and announce our avatar with the flag set to true. Replies to a new player in
            // ProcessPlayerExistsMessage pass false instead.
            if (gamer == lg)
            {
                MyNetworkGamer = lg;
                CurrentGameState = GameState.ReadyToRespawn;
                GameMode = (GameMode)CurrentNetworkSession.SessionProperties[(int)NetworkProps.GameMode].Value;
                PlayerExistsMessage.Send(MyNetworkGamer, _myAvatarDescription, true);
            }
            else if (lg.IsHost)
            {
                // Only the host acts on bans: a joining gamertag found in BanList is sent a
                // KickMessage, which ProcessKickMessage on their side honours because it comes
                // from the host.
                if (BanList.ContainsKey(gamer.Gamertag))
                {
                    KickMessage.Send(MyNetworkGamer, gamer);
                }
            }
            base.OnGamerJoined(gamer);
        }

        protected override void OnGamerLeft(NetworkGamer gamer)
        {
            // Ignored when the session is gone or has no local gamers, as can happen while a
            // session is torn down.
            if (CurrentNetworkSession == null || CurrentNetworkSession.LocalGamers.Count == 0)
            {
                return;
            }
            Console.WriteLine("Player Left: " + gamer.Gamertag );
            // Tag holds the Player built for that gamer in ProcessPlayerExistsMessage; a gamer who
            // never announced themselves has no Player to clean up.
            if (gamer.Tag != null)
            {
            
                Player p = (Player)gamer.Tag;

                // kill off spawn grenades
                for (int i = 0; i < p.Grenades.Count; ++i)
                {
                    if (p.Grenades[i].GrenadeType == GrenadeTypes.Spawn)
                    {
                        p.Grenades[i].Explode();
                        p.Grenades.RemoveAt(i);
                        break;
                    }
                }

                // The player's sounds are stopped and the player is detached from the scene so
                // nothing more is drawn or heard for them.
                p.StopSounds();
                p.RemoveFromParent();
               
            }

            // Only the host reverts the mode, once the gamer count drops to five or fewer. It
            // updates the session property and notifies everyone. The host's own GameMode field is
            // not changed here.
            if (MyNetworkGamer.IsHost)
            {
                if (CurrentNetworkSession.AllGamers.Count <= _gamersToGoBackToFreeForAll)
                {
                    if (CurrentNetworkSession.SessionProperties[(int)NetworkProps.GameMode] != (int)GameMode.FreeForAll)
                    {
                        CurrentNetworkSession.SessionProperties[(int)NetworkProps.GameMode] = (int)GameMode.FreeForAll;
                        FreeForAllGameMessage.Send(MyNetworkGamer);
                        BroadcastTextMessage.Send(MyNetworkGamer, "Game Mode Changed To: Free For All");
                    }
                }
            }
            base.OnGamerLeft(gamer);
        }

        /// <summary>
        /// Gets a list of network sessions
        /// </summary>
        /// <param name="callback">The callback to call with the sessions</param>
        public void GetNetworkSessions(GotSessionsCallback callback)
        {
            // The search is restricted to sessions whose Version property equals NetworkVersion.
            NetworkSessionProperties props = new NetworkSessionProperties();
            props[(int)NetworkProps.Version] = NetworkVersion;
          
            // The caller's callback travels as the async state and is read back in the completion
            // handler.
            NetworkSession.BeginFind(NetworkSessionType.PlayerMatch, new SignedInGamer[] { Screen.CurrentGamer }, props, new AsyncCallback((result) =>
                {
                    AvailableNetworkSessionCollection sessions = null;
                    try
                    {
                        // A failed search leaves sessions null, and the callback is still invoked
                        // with null, so callers must handle a null collection.
                        sessions = NetworkSession.EndFind(result);
                    }
                    catch
                    {
                        // Error
                    }

                    try
                    {
                        GotSessionsCallback c = (GotSessionsCallback)result.AsyncState;
                        if (c != null)
                        {
                            c(sessions);
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception thrown by the caller's callback is routed to CrashGame
                        // instead of being lost on the completion path.
                        CrashGame(e);
                    }

                }), callback);
        }

        /// <summary>
        /// Starts hosting a game
        /// </summary>
        /// <param name="local">If true, it will be a system link, if false it will be a online game</param>
        public void HostGame(bool local, SuccessCallback callback)
        {
            // Every hosted session starts in FreeForAll. The host switches it to TeamDeathmatch in
            // ProcessPlayerExistsMessage once eight gamers are present.
            NetworkSessionProperties props = new NetworkSessionProperties();
            props[(int)NetworkProps.Version] = NetworkVersion;
            props[(int)NetworkProps.GameMode] = (int)GameMode.FreeForAll;

            // System link passes 2 and online play passes 16 in the same argument position to the
            // base HostGame.
            if (local)
            {
                HostGame(NetworkSessionType.SystemLink, props, new SignedInGamer[] { Screen.CurrentGamer }, 2, true, true, callback);
            }
            else
            {
                HostGame(NetworkSessionType.PlayerMatch, props, new SignedInGamer[] { Screen.CurrentGamer }, 16, true, true, callback);
            }
        }

        /// <summary>
        /// Sends our local player's data (if they exist) to all remote players in the session
        /// This is done once for each frame we participate in
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="gameTime">The gameTime.</param>
        protected override void SendNetworkUpdates(NetworkSession session, GameTime gameTime)
        {
            // Nothing is sent without a local gamer in the session.
            if (session == null || session.LocalGamers.Count == 0)
            {
                return;
            }
            // Each queued one-shot message is sent once and its flag is cleared, so a later
            // request sends it again.
            if (SendStateMessage)
            {
                PlayerStateMessage.Send(MyNetworkGamer, LocalPlayer);
                SendStateMessage = false;
            }
            if (SendPointsMessage)
            {
                PlayerPointsMessage.Send(MyNetworkGamer, LocalPlayer.Points, LocalPlayer.Kills, LocalPlayer.Assists, LocalPlayer.Deaths, LocalPlayer.RankNumber);                
                SendPointsMessage = false;
            }
            // Keep track of which frame number we are currently on
            _currentFrameNumber += 1;
            if (_currentFrameNumber > session.AllGamers.Count)
            {
                _currentFrameNumber = 0;
            }

            if (_localPlayer != null)
            {
                // Check to see if this frame is one in which we participate in
                for (int i = 0; i < session.AllGamers.Count; i++)
                {
                    // On frames that are not our slot, the update is skipped unless the local
                    // player is firing or reloading, in which case it is sent every frame.
                    if (session.AllGamers[i].IsLocal)
                    {
                        if (i != _currentFrameNumber)
                        {
                            if (!_localPlayer.UsingGun && !_localPlayer.Reloading)
                            {
                                return;
                            }
                        }
                    }
                }

                // If it is our frame to participate in, then send the update!
                if (session.LocalGamers.Count > 0)
                {
                    // The player update and the grenade updates go out through the first local
                    // gamer on the frames that pass the slot check.
                    PlayerUpdateMessage.Send(session.LocalGamers[0], _localPlayer, _controllerMapping);
                    _localPlayer.SendGrenadeUpdateMessages();
                }
            }
        }

        #region EventHandlers (which handle Messages)

        /// <summary>
        /// Processes a player exists message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="isEcho">if set to <c>true</c> [is echo].</param>
        /// <param name="localGamer">The local gamer. (ie: ME)</param>
        private void ProcessPlayerExistsMessage(Message message, bool isEcho, LocalNetworkGamer localGamer)
        {
            // A gamer whose Tag already holds a Player is treated as known; only the first
            // announcement from a gamer with no Tag creates a Player.
            PlayerExistsMessage pem = (PlayerExistsMessage)message;
            // If we got this message and the player doesn't exist, create them
            if (message.Sender.Tag == null)  // Player doesn't exist
            {
                // Create new Player object to represent the player
                Player player = new Player(message.Sender, new AvatarDescription(pem.AvatarDescriptionData));

                // The echo is our own announcement coming back, which is the moment the game world
                // is built.
                if (isEcho)
                {
                    FadeMusic();
                    _localPlayer = player;
                    // In free-for-all the local player is Team.One and every remote player
                    // Team.Two, so every "different team" check elsewhere treats all others as
                    // opponents.
                    if (GameMode == GameMode.FreeForAll)
                    {
                        _localPlayer.Team = Team.One;
                    }
                    // The front end's background screen is removed before the game screen is
                    // built; EndGame pushes an attract background back.
                    FrontEnd.BackgroundScreenGroup.PopScreen();

                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    // The game screen is created, initialised and pushed only after the collection
                    // above.
                    GameScreen = new GameScreen(this, player);
                    GameScreen.Initialize();
                    ScreenManager.PushScreen(GameScreen);

                    // Setup start location
                    SpawnPoint sp = GameScreen.GetFarthestSpawnPoint();
                    // The local player starts at the spawn point GameScreen reports as farthest.
                    _localPlayer.LocalPosition = sp.Position;
                    _localPlayer.LocalRotation = sp.Rotation;
                    GameStarted = false;

                    // If we got our echo, then it is time to start sending out our highscores to people
                    SendFirstHighScoresMessageTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(30, 90)));

                    // Take all the people sitting at the joining queue and add them to the game...
                    // Avatars will actually be added when we next Draw, which is called after a Update, which is called after HandleMessages
                    lock (holdingGround)
                    {
                        // Players parked while no GameScreen existed are moved into the game one
                        // by one, each detached from holdingGround before being added.
                        while (holdingGround.Children.Count > 0)
                        {
                            Entity ent = holdingGround.Children[0];
                            ent.RemoveFromParent();

                            GameScreen.AddPlayer((Player)ent);
                        }
                        holdingGround.Children.Clear();
                    }
                }
                else
                {
                    // In team mode a player found in neither registration list keeps whatever team
                    // the Player had when it was constructed.
                    if (GameMode == GameMode.FreeForAll)
                    {
                        player.Team = Team.Two;
                    }
                    else if (Team1GamersToRegister.Remove(player.Gamer))
                    {
                        player.Team = Team.One;
                    }
                    else if (Team2GamersToRegister.Remove(player.Gamer))
                    {
                        player.Team = Team.Two;
                    }

                    // If the player joined and I have not received my echo then continue to be in a state of limbo
                    // in the MP Lobby
                    if (GameScreen == null)
                    {
                        lock (holdingGround)
                        {
                            holdingGround.Children.Add(player);
                        }
                    }
                    else
                    {
                        GameScreen.AddPlayer(player);

                        // if we got here, then we know that we are playing the game...
                        // so lets send them the current game mode
                        if (pem.RequestResponse)
                        {
                            // We reply only when the newcomer asked for it, and the reply passes
                            // false, so this exchange does not continue indefinitely.
                            PlayerExistsMessage.Send(MyNetworkGamer, _myAvatarDescription, false);

                            // Our state and points go out on the next SendNetworkUpdates call
                            // instead of immediately.
                            SendStateMessage = true;
                            SendPointsMessage = true;

                            if (GameMode == GameMode.TeamDeathmatch)
                            {
                                PlayerTeamMessage.Send(localGamer, _localPlayer.Team);
                            }

                            if (MyNetworkGamer.IsHost)
                            {
                                // The host always sends the game state to a newcomer, then
                                // reconsiders the game mode.
                                GameStateMessage.Send(MyNetworkGamer);
                                if (CurrentNetworkSession.AllGamers.Count >= _gamersToStartTeamDeathMatch)
                                {
                                    // At eight or more gamers the host switches to team
                                    // deathmatch, stores the mode in the session property,
                                    // reassigns all teams with TeamAssignmentMessage and announces
                                    // the change.
                                    if (GameMode != GameMode.TeamDeathmatch)
                                    {
                                        GameMode = GameMode.TeamDeathmatch;
                                        CurrentNetworkSession.SessionProperties[(int)NetworkProps.GameMode] = (int)GameMode.TeamDeathmatch;
                                        TeamAssignmentMessage.Send(MyNetworkGamer, CurrentNetworkSession.AllGamers, true);
                                        BroadcastTextMessage.Send(MyNetworkGamer, "Game Mode Changed To: Team Deathmatch");
                                    }
                                }
                                else if (GameMode == GameMode.TeamDeathmatch)
                                {
                                    // Below the threshold in team deathmatch, the newcomer is put
                                    // on the smaller side by counting every other player's team,
                                    // with ties going to Team.One. For example, 3 against 3 puts
                                    // them on Team.One and 4 against 3 puts them on Team.Two. Any
                                    // team other than One is counted as Two.
                                    int t1 = 0;
                                    int t2 = 0;

                                    for (int i = 0; i < CurrentNetworkSession.AllGamers.Count; ++i)
                                    {
                                        NetworkGamer gamer = CurrentNetworkSession.AllGamers[i];
                                        if (gamer.Tag != null)
                                        {
                                            Player p = (Player)gamer.Tag;
                                            if (p != player)
                                            {
                                                if (p.Team == Team.One)
                                                {
                                                    t1++;
                                                }
                                                else
                                                {
                                                    t2++;
                                                }
                                            }
                                        }
                                    }

                                    if (t1 > t2)
                                    {
                                        player.Team = Team.Two;
                                    }
                                    else
                                    {
                                        player.Team = Team.One;
                                    }

                                    TeamAssignmentMessage.Send(MyNetworkGamer, CurrentNetworkSession.AllGamers, false);
                                }
                            }

                            // Send UI setup updates
                            ChangeGunMessage.Send(MyNetworkGamer, GameScreen.HUD.ActiveGun.ID);

                            // Let the person who joined see my perks
                            PlayerPerksMessage.Send(MyNetworkGamer, LocalPlayer);

                            // If we are past the time to send out the first highscore list message
                            // and the player isn't already queued up for the message
                            if (SendFirstHighScoresMessageTimer.Expired && !SendHighScoresTo.Contains(player.Gamer))
                            {
                                // A newcomer is queued for high scores only after the first
                                // broadcast has gone out and only once. If the queue timer is
                                // idle, a new 30–89 second delay starts; otherwise the newcomer
                                // waits behind those already queued.
                                if (SendHighScoresMessageTimer.Expired)
                                {
                                    SendHighScoresMessageTimer = new OneShotTimer(TimeSpan.FromSeconds(rand.Next(30, 90)));
                                }
                                SendHighScoresTo.Add(player.Gamer);
                            }
                        }
                    }
                }
            }
        }

        private void ProcessShowPlayerOnRadarMessage(Message message)
        {

            // Radar requests are ignored until both the sender and the local player exist.
            if (message.Sender.Tag != null && _localPlayer != null)
            {
                ShowPlayerOnRadarMessage sporm = (ShowPlayerOnRadarMessage)message;
                Player sendingPlayer = (Player)message.Sender.Tag;
                // Only requests from teammates are honoured. The remote gamer whose Id matches is
                // revealed on the radar and its UAV timer restarts. The local gamer is not in
                // RemoteGamers, so it is never marked this way.
                if (sendingPlayer.Team == _localPlayer.Team)
                {
                    for (int i = 0; i < CurrentNetworkSession.RemoteGamers.Count; ++i)
                    {
                        NetworkGamer gamer = CurrentNetworkSession.RemoteGamers[i];
                        if (gamer.Id == sporm.GamerID && gamer.Tag != null)
                        {
                            Player p = (Player)gamer.Tag;
                            p.RadarScan();
                            p.teamVisualUAVtimer.Reset();
                        }

                    }
                }
            }

        }

        private void ProcessHighScoreMessage(Message message, bool isEcho)
        {
            // Our own echoed list is ignored. Banned gamertags are removed from the received list
            // before it is merged, so banned names never enter our scores this way.
            if (!isEcho)
            {
                HighScoreMessage hsm = (HighScoreMessage)message;
                // The keys are copied into an array first, so the deletions do not depend on
                // enumerating the dictionary.
                string[] gamers = new string[BanList.Keys.Count];
                BanList.Keys.CopyTo(gamers,0);
                for (int i = 0; i < gamers.Length; ++i)
                {
                    hsm.HighScores.DeleteGamer(gamers[i]);
                }

                HighScores.UpdateScores(hsm.HighScores.Scores, PlayerStats);
            }
        }

        private void ProcessPlayerStatsMessage(Message message, bool isEcho)
        {
            if (!isEcho)
            {
                // A single gamer's stats are wrapped in a one-element list so they merge through
                // the same UpdateScores path as a full high-score list.
                PlayerStatsMessage statsMessage = (PlayerStatsMessage)message;

                List<AWPlayerStats> scores = new List<AWPlayerStats>();
                scores.Add(statsMessage.PlayerStats);

                HighScores.UpdateScores(scores, PlayerStats);
            }
        }

        private void ProcessFreeForAllGameMessage(Message message)
        {          
                // Restores the free-for-all team layout: every remote Player is Team.Two and the
                // local player Team.One. LocalPlayer must already exist when this message arrives.
                GameMode = GameMode.FreeForAll;
                for (int i = 0; i < CurrentNetworkSession.RemoteGamers.Count; ++i)
                {
                    NetworkGamer gamer = CurrentNetworkSession.RemoteGamers[i];
                    if (gamer.Tag != null)
                    {
                        Player p = (Player)gamer.Tag;
                        p.Team = Team.Two;
                    }
                }
                LocalPlayer.Team = Team.One;
        }

        private void ProcessTeamAssignmentMessage(Message message)
        {
            
                // Team membership comes entirely from the message, applied across all gamers in
                // the session.
                GameMode = GameMode.TeamDeathmatch;
                TeamAssignmentMessage tam = (TeamAssignmentMessage)message;
                tam.AssignTeams(CurrentNetworkSession.AllGamers);
  
        }

        /// <summary>
        /// Processes a add player shot points message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ProcessAddPlayerShotPointsMessage(Message message)
        {
            // Runs on the shooter. The victim sends this back from ProcessPlayerHitMessage unless
            // shielded. A headshot earns 20 points and counts in PlayerStats; any other hit earns
            // 10.
            AddPlayerShotPointsMessage ap = (AddPlayerShotPointsMessage)message;
            ap.GunFiredFrom.HitPlayer();           
            if (ap.Headshot)
            {
                GameScreen.HUD.PointsEarned(20, "Headshot");
                PlayerStats.Headshots++;
            }
            else
            {
                GameScreen.HUD.PointsEarned(10, "");
            }
        }

        private void ProcessAddPlayerMeleePointsMessage(Message message)
        {
            // Runs on the attacker when the victim confirms an unshielded melee hit; each
            // confirmation earns 10 points.
            AddPlayerMeleePointsMessage ap = (AddPlayerMeleePointsMessage)message;
            PlayerStats.MeleeHits++;
            GameScreen.HUD.PointsEarned(10, "");
        }

        /// <summary>
        /// Processes a player hit message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ProcessPlayerHitMessage(Message message)
        {
            // Runs on the victim. Messages from unknown senders, or arriving while the local
            // player is dead, are dropped.
            PlayerHitMessage ph = (PlayerHitMessage)message;

            if (message.Sender.Tag != null && !LocalPlayer.Dead)  // Gamer already exists!
            {
                Player p = (Player)message.Sender.Tag;

                // The shooter is credited with points only when we are not shielded; the damage
                // below is applied in either case.
                if (!LocalPlayer.Shielded)
                {
                    AddPlayerShotPointsMessage.Send(MyNetworkGamer, p.Gamer, ph.GunFiredFrom, ph.Headshot);
                }
                // Process hit
                Player attacker = (Player)message.Sender.Tag;
                GameScreen.HUD.HitByGun(ph.GunFiredFrom);
                // Damage comes from the attacker's gun as this client currently sees it, doubled
                // on a headshot; a DamageAmount of 0.25 becomes 0.5.
                float damage = attacker.CurrentGun.DamageAmount;
                if (ph.Headshot)
                {
                    damage *= 2;
                }

                // The reflected-shot flag is set on the HUD before ApplyDamage runs.
                GameScreen.HUD.HitByReflectedShot = ph.ReflectedShot;

                // ApplyDamage returns true when this hit killed us, and only then is the gun told
                // it caused a death.
                if (GameScreen.HUD.ApplyDamage(damage, attacker.Gamer.Id, attacker.LocalPosition ))
                {
                    ph.GunFiredFrom.CausedDeath();
                }
            }

        }

        /// <summary>
        /// Processes a player hit message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ProcessPlayerHitMeleeMessage(Message message)
        {
            // Runs on the victim. As with gun hits, the attacker gets points only while we are not
            // shielded.
            PlayerHitMeleeMessage phm = (PlayerHitMeleeMessage)message;

            if (message.Sender.Tag != null && !LocalPlayer.Dead)  // Gamer already exists!
            {
                Player p = (Player)message.Sender.Tag;

                if (!LocalPlayer.Shielded)
                {
                    AddPlayerMeleePointsMessage.Send(MyNetworkGamer, p.Gamer);
                }
                                                        
                Player attacker = (Player)message.Sender.Tag;
                Vector3 posDiff = attacker.LocalPosition - LocalPlayer.LocalPosition;

                // The attacker's offset is turned into the local player's own frame so the angle
                // below is measured relative to the way the player faces.
                posDiff = Vector3.TransformNormal(posDiff, LocalPlayer.WorldToLocal);

                Angle angle = Angle.ATan2(posDiff.X, -posDiff.Z);
                GameScreen.HUD.HitByMelee();

                // Back
                if ((angle.Degrees > 125) || (angle.Degrees < -125))
                {
                   if(GameScreen.HUD.ApplyDamage(1, p.Gamer.Id, p.LocalPosition))
                   {
                       ++PlayerStats.MeleeDeaths;
                   }
                                   
                }
                else
                {
                    if (GameScreen.HUD.ApplyDamage(.5f, p.Gamer.Id, p.LocalPosition))
                    {
                        ++PlayerStats.MeleeDeaths;
                    }
                }
            }

        }

        /// <summary>
        /// Processes a player killed message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ProcessPlayerKilledMessage(Message message)
        {
            // Runs on every client that receives the victim's death notice. Only kills of players
            // on another team are scored.
            PlayerKilledMessage pk = (PlayerKilledMessage)message;

            if (message.Sender.Tag != null)  // Player already exists
            {
                Player deceased = (Player)message.Sender.Tag;

                if (deceased.Team != _localPlayer.Team)
                {
                    // If the player killed is on another team (not my team)
                    // and we're the only one that hit them...then we get points
                    if (pk.HitFromGamerIDs.Count > 0)
                    {

                        // The last ID in the hit list is the killer. Every earlier appearance of
                        // our ID adds 10 to the assist bonus, but only when the killer is someone
                        // else. For example, with [5, us, 7, us, 9] the killer is 9 and we get a
                        // 20-point assist.
                        byte lastHitGamerID = pk.HitFromGamerIDs[pk.HitFromGamerIDs.Count - 1];
                        bool assist = false;
                        int assistBonus = 0;

                        for (int i = 0; i < pk.HitFromGamerIDs.Count; ++i)
                        {
                            if (pk.HitFromGamerIDs[i] == _localPlayer.Gamer.Id)
                            {
                                if (lastHitGamerID != _localPlayer.Gamer.Id)
                                {
                                    assistBonus += 10;
                                    assist = true;
                                }
                               
                            }
                        }

                        // When we are the killer, no assist bonus can have accrued, so the tag is
                        // worth 100 points. Clearing assist below prevents an extra assist award
                        // for the same kill.
                        if (lastHitGamerID == _localPlayer.Gamer.Id)
                        {
                            // Situational stats are counted when the kill happens under
                            // micro-gravity, against a stunned opponent, while cloaked or
                            // shielded, or with a reflected shot.
                            if (!GameScreen.MicroGravTimer.Expired)
                            {
                                PlayerStats.TagsInMicroGrav++;
                            }

                            if (!deceased.ConcussionTimer.Expired)
                            {
                                PlayerStats.StunnedOpponentTags++;
                            }
                            if (LocalPlayer.Cloak)
                            {
                                PlayerStats.TagsWhileUsingOpticCamo++;
                            }
                            if (LocalPlayer.Shielded)
                            {
                                PlayerStats.TagsWhileUsingShield++;
                            }

                            if (pk.KilledByReflectiveShot)
                            {
                                PlayerStats.TagsWithReflectedShot++;                                
                            }

                            GameScreen.HUD.PointsEarned(100 + assistBonus, "Tag");
                            ++LocalPlayer.Kills;
                            GameScreen.HUD.killStreakManager.AddKill();
                            assist = false;
                            // A grenade kill breaks the melee streak and raises this round's
                            // grenade-kill count, keeping PlayerStats at the highest value
                            // reached.
                            if (pk.KilledByWeapon == AllWeaponTypes.Grenade)
                            {
                                BroadcastTextMessage.Send(MyNetworkGamer, MyNetworkGamer.Gamertag + " - " +
                                       deceased.Gamer.Gamertag + " [Grenade]");
                                PlayerStats.GrenadeKills++;
                                GameScreen.HUD.MeleeInARowKills = 0;
                                GameScreen.HUD.SingleGrenadeKills++;

                                if (PlayerStats.SingleGrenadeKills < GameScreen.HUD.SingleGrenadeKills)
                                {
                                    PlayerStats.SingleGrenadeKills = GameScreen.HUD.SingleGrenadeKills;
                                }

                            }
                            else if (pk.KilledByWeapon == AllWeaponTypes.Melee)
                            {
                                BroadcastTextMessage.Send(MyNetworkGamer, MyNetworkGamer.Gamertag + " - " +
                                       deceased.Gamer.Gamertag + " [Melee]");
                                PlayerStats.MeleeKills++;
                                GameScreen.HUD.MeleeInARowKills++;
                                if (PlayerStats.MeleeKillsInARow < GameScreen.HUD.MeleeInARowKills)
                                {
                                    PlayerStats.MeleeKillsInARow = GameScreen.HUD.MeleeInARowKills;
                                }

                                GameScreen.HUD.RefillReserveAmmo();

                            }
                            else
                            {
                                // Any other weapon value is cast to GunID to look up the gun,
                                // which gives the abbreviation in the broadcast text and is
                                // credited with the kill.
                                BroadcastTextMessage.Send(MyNetworkGamer, MyNetworkGamer.Gamertag + " - " +
                                       deceased.Gamer.Gamertag + " [" + GunClass.GetGunType((GunID)pk.KilledByWeapon).GunAbbrv + "]");
                                GameScreen.HUD.MeleeInARowKills = 0;
                                GunClass.GetGunType((GunID)pk.KilledByWeapon).KilledPlayer();
                            }

                        }
                        // An assist is awarded only when we hit the victim but someone else made
                        // the kill.
                        if (assist)
                        {
                            GameScreen.HUD.PointsEarned(assistBonus, "Assist");
                            ++LocalPlayer.Assists;
                            PlayerStats.KillAssists++;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Processes a grenade hit player message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ProcessGrenadeHitPlayerMessage(Message message)
        {
            // Sent by the player who was hit, so the sender is the victim; only victims on another
            // team count.
            GrenadeHitPlayerMessage ghm = (GrenadeHitPlayerMessage)message;

            if (message.Sender.Tag != null)  // Player already exists
            {
                Player hitPlayer = (Player)message.Sender.Tag;
                if (hitPlayer.Team != _localPlayer.Team)
                {
                    // An ECM hit only counts as a shield taken down and earns no points.
                    if (ghm.GrenadeType == GrenadeTypes.ECM)
                    {
                        PlayerStats.ShieldsTakenDownWithECMGrenade++;
                        return;
                    }
                    else if (ghm.GrenadeType == GrenadeTypes.Flash)
                    {
                        // Flash hits raise this round's flashed-at-once count and keep the best
                        // value in PlayerStats; they earn no points.
                        GameScreen.HUD.OpponentsFlashedAtOnce++;
                        if (GameScreen.HUD.OpponentsFlashedAtOnce > PlayerStats.OpponentsFlashedAtOnce)
                        {
                            PlayerStats.OpponentsFlashedAtOnce = GameScreen.HUD.OpponentsFlashedAtOnce;
                        }
                        return;
                    }

                    // No points for hitting shielded players
                    {
                        // Other grenade hits earn 10 points only against unshielded players, but
                        // the hit indicator is shown either way.
                        if (!hitPlayer.Shielded)
                        {
                            PlayerStats.GrenadePlayerHits++;
                            GameScreen.HUD.PointsEarned(10, "");
                        }
                        GameScreen.HUD.drawHitIndicator = true;
                    }
                }
            }
        }

        /// <summary>
        /// Processes a game state message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ProcessGameStateMessage(Message message)
        {
            GameStateMessage gsm = (GameStateMessage)message;

            // The message applies its own changes to the game object.
            gsm.ApplyStateChanges( this );            
        }

        private void ProcessBroadcastTextMessage(Message message)
        {
            BroadcastTextMessage btm = (BroadcastTextMessage)message;
            // Broadcast text is written only to the console here.
            Console.WriteLine(btm.Message);
        }

        private void ProcessBanListMessage(Message message)
        {
            BanListMessage banListMessage = (BanListMessage)message;

            if( banListMessage.AuthorData != null )            
            {
                // Received ban data is accepted only when none is held yet or it has a higher
                // Version.
                if (AuthorData == null || AuthorData.Version < banListMessage.AuthorData.Version)
                {
                    try
                    {
                        // Processing happens before AuthorData is replaced, so data that fails to
                        // decrypt or parse is rejected whole and is neither kept nor saved.
                        ProcessAuthorData(banListMessage.AuthorData.Data);

                        AuthorData = banListMessage.AuthorData;
                        TaskScheduler.QueueUserWorkItem(delegate
                        {
                            // The save runs on a worker and writes whatever AuthorData holds when
                            // it runs, because the lambda reads the field through this and not a
                            // copy.
                            SaveDevice.SaveRaw("authorData.adt", stream =>
                                {
                                    System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream);
                                    AuthorData.Write(writer);
                                });
                        });
                    }
                    catch
                    {
                       
                    }
                }
            }
        }

        private void ProcessKickMessage(Message message)
        {
            KickMessage kickMessage = (KickMessage)message;
            // A kick is honoured only when it comes from the session host and names our own gamer
            // ID.
            if (message.Sender != null && message.Sender.IsHost && kickMessage.PlayerID == MyNetworkGamer.Id)
            {
                EndGame();
                FrontEnd.ShowUIDialog("Session Ended", "You have been Banned by the host of this session.", false);
            }
        }

     

        /// <summary>
        /// Called when a message is received by this host/player
        /// </summary>
        /// <param name="message">The message to handle</param>
        protected override void OnMessage(Message message)
        {
            LocalNetworkGamer localGamer = MyNetworkGamer;

            // Messages are ignored until OnGamerJoined has recorded our local gamer.
            if (localGamer == null)
            {
                return;
            }
            bool isHost = localGamer.IsHost;
            // An echo is a message we sent that was delivered back to ourselves; several handlers
            // skip echoes or treat them specially.
            bool isEcho = message.Sender == localGamer;

            // The version check runs on every message, so a session hosted by a different version
            // ends the game at the first message received.
            if (CurrentNetworkSession.SessionProperties[(int)NetworkProps.Version].Value != NetworkVersion)
            {
                EndGame();
                FrontEnd.ShowUIDialog("Session Ended", "You have a different version of the game than the host.", false);
                return;
            }

            // PlayerExistsMessage is tested on its own, outside the chain below, which then
            // handles at most one other message type.
            if (message is PlayerExistsMessage)
            {
                ProcessPlayerExistsMessage(message, isEcho, localGamer);
            }

            if (message is ShowPlayerOnRadarMessage)
            {
                ProcessShowPlayerOnRadarMessage(message);

            }
            else if (message is BanListMessage)
            {
                ProcessBanListMessage(message);
            }
            else if (message is KickMessage)
            {
                ProcessKickMessage(message);
            }
            else if (message is DetonateRocketMessage)
            {
                RocketEntity.HandleDetonateRocketMessage(message as DetonateRocketMessage);
            }
            else if (message is HighScoreMessage)
            {
                ProcessHighScoreMessage(message, isEcho);
            }
            else if (message is PlayerStatsMessage)
            {
                ProcessPlayerStatsMessage(message, isEcho);
            }
            else if (message is FreeForAllGameMessage)
            {
                ProcessFreeForAllGameMessage(message);
            }
            else if (message is TeamAssignmentMessage)
            {
                ProcessTeamAssignmentMessage(message);
            }
            else if (message is PlayerHitMessage)
            {
                ProcessPlayerHitMessage(message);
            }
            else if (message is AddPlayerShotPointsMessage)
            {
                ProcessAddPlayerShotPointsMessage(message);
            }
            else if (message is AddPlayerMeleePointsMessage)
            {
                ProcessAddPlayerMeleePointsMessage(message);
            }
            else if (message is PlayerHitMeleeMessage)
            {
                ProcessPlayerHitMeleeMessage(message);
            }
            else if (message is PlayerKilledMessage)
            {
                ProcessPlayerKilledMessage(message);

            }
            else if (message is GrenadeHitPlayerMessage)
            {
                ProcessGrenadeHitPlayerMessage(message);

            }
            else if (message is GameStateMessage)
            {
                ProcessGameStateMessage(message);

            }
            else if (message is BroadcastTextMessage)
            {
                ProcessBroadcastTextMessage(message);
            }

            // Messages of type AWMessage are also routed by their MessageType, after any handler
            // above has run.
            if (message is AWMessage)
            {
                AWMessage amsg = (AWMessage)message;
                switch (amsg.MessageType)
                {
                    case AWMessage.MessageTypes.PlayerUpdate:
                        {
                            // Player updates from a gamer without a Player yet are dropped.
                            if (message.Sender.Tag == null)
                                break;

                            Player player = (Player)message.Sender.Tag;
                            player.ProcessMessage(message);
                        };
                        break;
                    case AWMessage.MessageTypes.KillstreakMessage:
                        // Killstreak messages are handled only while a game screen exists.
                        if (GameScreen != null)
                        {
                            GameScreen.HUD.killStreakManager.ProcessMessage(message);
                        }
                        break;
                }
            }
            base.OnMessage(message);
        }

        /// <summary>
        /// Called when a player signs out
        /// </summary>
        /// <param name="gamer">Signed out player</param>
        protected override void OnPlayerSignedOut(SignedInGamer gamer)
        {
            // Signing out clears the selected player, ends any game and returns to the start
            // screen.
            Screen.SelectedPlayerIndex = null;
            EndGame();
            FrontEnd.PopToStartScreen();

            base.OnPlayerSignedOut(gamer);
        }

        /// <summary>
        /// Setups up all settings for a new guest or a signed in gamer
        /// </summary>
        public void SetupNewGamer( SignedInGamer gamer, IsolatedStorageSaveDevice saveDevice)
        {
            // Fresh stats carry the gamer's tag and the system invert-Y default. LoadPlayerData
            // replaces them when a matching save exists; it reads Screen.CurrentGamer, so that
            // must already refer to this gamer.
            PlayerStats = new AWPlayerStats();
            PlayerStats.GamerTag = gamer.Gamertag;
            PlayerStats.InvertYAxis = gamer.GameDefaults.InvertYAxis;

            LoadPlayerData();
            // Brightness is taken from the stats only after they are loaded.
            Brightness = PlayerStats.brightness;
            AchievementManager = new AWAchievementManager(this);


            // The begin call is followed straight away by the end call, which blocks until the
            // avatar description is available; the invite path runs this under a wait screen.
            IAsyncResult result = AvatarDescription.BeginGetFromGamer(gamer, null, null);
            _myAvatarDescription = AvatarDescription.EndGetFromGamer(result);

            FrontEnd.InitPromoCodes(gamer, saveDevice);
        }

        /// <summary>
        /// Ends the current multiplayer game.
        /// </summary>
        public void EndGame()
        {
            // The session is left first, then the gameplay sounds are silenced.
            LeaveGame();
            DefaultSounds.Stop(AudioStopOptions.Immediate);
            EarRingSound.Stop(AudioStopOptions.Immediate);

            if (Screen.SelectedPlayerIndex.HasValue)
            {
                // Merging an empty list still passes our own stats, so the final scores for the
                // round are folded into the high scores.
                HighScores.UpdateScores(new List<AWPlayerStats>(), PlayerStats);
            }

            SendPlayerStatsTimer.Reset();

            CurrentGameState = GameState.InMenus;

            // A new timer resets the round clock for the next game.
            GameTimeTimer = new OneShotTimer(GameTimeLength);
           
            if (LocalPlayer != null)
            {                
                // SaveData returns early when GameScreen is null, so this call must stay before
                // GameScreen is cleared below.
                SaveData();
            }

            // The game screen is popped only when it is on top.
            if (ScreenManager.CurrentScreen == GameScreen)
            {
                ScreenManager.PopScreen();
            }
            GameScreen = null;

            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Restores the attract background that ProcessPlayerExistsMessage removed when the
            // game began.
            FrontEnd.BackgroundScreenGroup.PushScreen(new AttractModeBackgroundScreen(Instance));

            // Without a signed-in gamer the game returns to the start screen; otherwise it goes to
            // the main menu for the current gamer.
            if (Screen.CurrentGamer == null)
            {
                FrontEnd.PopToStartScreen();
            }
            else
            {
                FrontEnd.PopToMainMenu(Screen.CurrentGamer, null);
            }
        }

        public override void OnSessionEnded(NetworkSessionEndReason reason)
        {
            // Ending the session on the network side runs the same teardown as leaving, then tells
            // the player they were disconnected.
            EndGame();
            FrontEnd.ShowUIDialog("Session Ended", "You have been disconnected from the network session.", false);
            base.OnSessionEnded(reason);
        }
        #endregion
    }
}
