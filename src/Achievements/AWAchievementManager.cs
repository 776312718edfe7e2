/*
 * Registers the game's achievements against the shared player stats and reacts when one is earned.
 * CreateAcheivements builds each achievement with its threshold, title and point reward. It stores
 * each one both in the base manager, through AddAcheivement, and in the Achievements array indexed
 * by AchievementID. OnAchieved then credits the reward to the player's point totals, shows HUD
 * notices when a game screen exists, and hands off to the base class last.
 */
using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class AWAchievementManager : AchievementManager<AWPlayerStats>
    {
        /// <summary>
        /// Game instance used for its stats and HUD, and checked in OnAchieved so HUD calls are
        /// skipped when no game screen exists.
        /// </summary>
        private AvatarWarfareGame _game;

        /// <summary>
        /// One slot per AchievementID below AchievementCount; slots stay null until
        /// CreateAcheivements fills them, so a lookup by ID before then returns null.
        /// </summary>
        public AchievementManager<AWPlayerStats>.Achievement[] Achievements = 
            new AchievementManager<AWPlayerStats>.Achievement[(int)AchievementID.AchievementCount];

        /// <summary>
        /// Hands the game's PlayerStats to the base manager; OnAchieved also writes points into
        /// that same object through _game.
        /// </summary>
        public AWAchievementManager(AvatarWarfareGame game)
            : base(game.PlayerStats)
        {
            _game = game;
        }

        /// <summary>
        /// Each line assigns into the array and passes the same object to AddAcheivement, so the
        /// array entry and the registered achievement are one instance. A new AchievementID needs
        /// an enum value below AchievementCount, or the array index throws. Tiered entries share a
        /// class and differ only in threshold and reward, e.g. TotalKills at 1, 10, 100 and 1000.
        /// </summary>
        public override void CreateAcheivements()
        {
            AddAcheivement(Achievements[(int)AchievementID.PlayTime1] = new HoursPlayedAchievement(this, 1, "The Noob", 100));
            AddAcheivement(Achievements[(int)AchievementID.PlayTime10] = new HoursPlayedAchievement(this, 10, "The Vet", 1000));
            AddAcheivement(Achievements[(int)AchievementID.PlayTime100] = new HoursPlayedAchievement(this, 100, "The Master", 5000));

            AddAcheivement(Achievements[(int)AchievementID.TotalKills1] = new TotalKillsAchievement(this, 1, "First Blood", 50));
            AddAcheivement(Achievements[(int)AchievementID.TotalKills10] = new TotalKillsAchievement(this, 10, "Hired Gun", 250));
            AddAcheivement(Achievements[(int)AchievementID.TotalKills100] = new TotalKillsAchievement(this, 100, "Battle Scarred", 1000));
            AddAcheivement(Achievements[(int)AchievementID.TotalKills1000] = new TotalKillsAchievement(this, 1000, "The Terminator", 3000));

            AddAcheivement(Achievements[(int)AchievementID.StunnedOpponentTags] = new TagStunnedOpponentAchievement(this, 1, "Flag Bang", 100));
            AddAcheivement(Achievements[(int)AchievementID.TagWhileUsingOpticCamo] = new TagWhileUsingOpticCamoAchievement(this, 1, "Out Of Nowhere", 500));
            AddAcheivement(Achievements[(int)AchievementID.TagWhileUsingShield] = new TagWhileUsingShieldAchievement(this, 1, "Bubble Boy", 500));
            AddAcheivement(Achievements[(int)AchievementID.TagWithReflectedShot] = new TagWithReflectedShotAchievement(this, 1, "Side Pocket", 2000));
            
            AddAcheivement(Achievements[(int)AchievementID.Headshots10] = new HeadshotsAchievement(this, 10, "Top Shot", 500));
            AddAcheivement(Achievements[(int)AchievementID.Headshots100] = new HeadshotsAchievement(this, 100, "Sniper Elite", 2000));

            AddAcheivement(Achievements[(int)AchievementID.GrenadeKills1] = new GrenadeKillsAchievement(this, 1, "Bang", 100));
            AddAcheivement(Achievements[(int)AchievementID.SingleGrenadeKills3] = new SingleGrenadeKillsAchievement(this, 3, "Clean Sweep", 1000));
            AddAcheivement(Achievements[(int)AchievementID.ECMTakeDownShield] = new ECMTakeDownShieldAchievement(this, 1, "Unpluggeed", 1500));
            AddAcheivement(Achievements[(int)AchievementID.FlashOpponent1] = new FlashGrenadeAchievement(this, 1, "Say Cheese", 50));
            AddAcheivement(Achievements[(int)AchievementID.FlashOpponent5] = new FlashGrenadeAchievement(this, 5, "Group Shot", 5000));

            AddAcheivement(Achievements[(int)AchievementID.UseSpawnPoint] = new UseMobileSpawnPointAchievement(this, 1, "Back In There", 500));

            AddAcheivement(Achievements[(int)AchievementID.MeleeInaRow5] = new MeleeInARowAchievement(this, 5, "Ninja", 5000));
            AddAcheivement(Achievements[(int)AchievementID.MeleeKills1] = new MeleeKillsAchievement(this, 1, "Hand To Hand", 50));
            AddAcheivement(Achievements[(int)AchievementID.MeleeKills10] = new MeleeKillsAchievement(this, 10, "Brawler", 250));
            AddAcheivement(Achievements[(int)AchievementID.MeleeKills100] = new MeleeKillsAchievement(this, 100, "Deadly Hands", 750));

            AddAcheivement(Achievements[(int)AchievementID.Killstreak3] = new KillStreakAchievement(this, 3, "Untouchable", 500));
            AddAcheivement(Achievements[(int)AchievementID.Killstreak5] = new KillStreakAchievement(this, 5, "Unstoppable", 1000));
            AddAcheivement(Achievements[(int)AchievementID.Killstreak10] = new KillStreakAchievement(this, 10, "Unkillable", 10000));

            AddAcheivement(Achievements[(int)AchievementID.DeployShield] = new DeployShieldAchievement(this, 1, "Protected", 250));
            AddAcheivement(Achievements[(int)AchievementID.OpticCamoUsed] = new UseOpticCamoAchievement(this, 1, "Out Of Sight", 750));
            AddAcheivement(Achievements[(int)AchievementID.TeamKillstreakDeployed] = new UseTeamKillstreakAchievement(this, 1, "Team Player", 1000));

            AddAcheivement(Achievements[(int)AchievementID.GamesWon10] = new GamesWonAchievement(this, 10, "Team Player", 500));
            AddAcheivement(Achievements[(int)AchievementID.GamesWon100] = new GamesWonAchievement(this, 100, "Champion", 10000));

            // PlaceTop3Achievement takes no threshold argument, unlike the other constructors
            // here.
            AddAcheivement(Achievements[(int)AchievementID.PlaceTop3] = new PlaceTop3Achievement(this, "Bronze", 250));
            AddAcheivement(Achievements[(int)AchievementID.PlaceFirst1] = new PlaceFirstAcheivement(this, 1, "Gold", 1000));
            AddAcheivement(Achievements[(int)AchievementID.PlaceFirst10] = new PlaceFirstAcheivement(this, 10, "MVP", 5000));
            AddAcheivement(Achievements[(int)AchievementID.PlaceFirst100] = new PlaceFirstAcheivement(this, 100, "Legendary", 10000));
        }

        /// <summary>
        /// Credits the achievement's Points to both TotalGamePoints and HighScoresListPoints, so
        /// First Blood adds 50 to each, then lets the base class finish its own handling.
        /// </summary>
        public override void OnAchieved(AchievementManager<AWPlayerStats>.Achievement achievement)
        {
            // When no GameScreen exists, the HUD notices are skipped but the points below are
            // still credited.
            if (_game.GameScreen != null)
            {
                _game.GameScreen.HUD.DisplayAcheivement(achievement);
            }

            // The rank is read before the reward is added so the comparison afterwards can detect
            // a rank change caused by this achievement's points; moving this line below the
            // additions would hide every rank-up.
            RankLevels previousRank = RankManager.LocalPlayerRank;

            // The cast requires the achievement passed here to be an AWAchievement; any other type
            // throws InvalidCastException before any points are added.
            _game.PlayerStats.TotalGamePoints += ((AWAchievement)achievement).Points;
            _game.PlayerStats.HighScoresListPoints += ((AWAchievement)achievement).Points;


            // A rank change is only announced when a GameScreen exists; otherwise nothing here
            // signals it.
            if (previousRank != RankManager.LocalPlayerRank && _game.GameScreen != null)
                _game.GameScreen.HUD.UnlockedNextRank();
            
            base.OnAchieved(achievement);
        }
    }
}
