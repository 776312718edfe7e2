using DRARAVAN.Audio;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class AWAchievementManager : AchievementManager<AWPlayerStats>
    {
        private AvatarWarfareGame _game;

        /// <summary>
        /// The array has 35 slots and CreateAcheivements fills every index from 0 to 34 once;
        /// adding an achievement means growing the array and picking a free index.
        /// </summary>
        public AchievementManager<AWPlayerStats>.Achievement[] Achievements = 
            new AchievementManager<AWPlayerStats>.Achievement[35];

        public AWAchievementManager(AvatarWarfareGame game)
            : base(game.PlayerStats)
        {
            _game = game;
        }

        /// <summary>
        /// The registration order below differs from the index order; AddAcheivement sees them in
        /// call order, while Achievements[] is addressed by index.
        /// </summary>
        public override void CreateAcheivements()
        {
            AddAcheivement(Achievements[0] = new HoursPlayedAchievement(this, 1, "The Noob", 100));
            AddAcheivement(Achievements[1] = new HoursPlayedAchievement(this, 10, "The Vet", 1000));
            AddAcheivement(Achievements[2] = new HoursPlayedAchievement(this, 100, "The Master", 5000));

            AddAcheivement(Achievements[3] = new TotalKillsAchievement(this, 1, "First Blood", 50));
            AddAcheivement(Achievements[4] = new TotalKillsAchievement(this, 10, "Hired Gun", 250));
            AddAcheivement(Achievements[5] = new TotalKillsAchievement(this, 100, "Battle Scarred", 1000));
            AddAcheivement(Achievements[6] = new TotalKillsAchievement(this, 1000, "The Terminator", 3000));

            AddAcheivement(Achievements[28] = new TagStunnedOpponentAchievement(this, 1, "Flag Bang", 100));
            AddAcheivement(Achievements[29] = new TagWhileUsingOpticCamoAchievement(this, 1, "Out Of Nowhere", 500));
            AddAcheivement(Achievements[30] = new TagWhileUsingShieldAchievement(this, 1, "Bubble Boy", 500));
            AddAcheivement(Achievements[31] = new TagWithReflectedShotAchievement(this, 1, "Side Pocket", 2000));
            
            AddAcheivement(Achievements[16] = new HeadshotsAchievement(this, 10, "Top Shot", 500));
            AddAcheivement(Achievements[17] = new HeadshotsAchievement(this, 100, "Sniper Elite", 2000));

            AddAcheivement(Achievements[7] = new GrenadeKillsAchievement(this, 1, "Bang", 100));
            AddAcheivement(Achievements[8] = new SingleGrenadeKillsAchievement(this, 3, "Clean Sweep", 1000));
            AddAcheivement(Achievements[24] = new ECMTakeDownShieldAchievement(this, 1, "Unpluggeed", 1500));
            AddAcheivement(Achievements[25] = new FlashGrenadeAchievement(this, 1, "Say Cheese", 50));
            AddAcheivement(Achievements[26] = new FlashGrenadeAchievement(this, 5, "Group Shot", 5000));

            AddAcheivement(Achievements[27] = new UseMobileSpawnPointAchievement(this, 1, "Back In There", 500));

            AddAcheivement(Achievements[9] = new MeleeInARowAchievement(this, 5, "Ninja", 5000));
            AddAcheivement(Achievements[10] = new MeleeKillsAchievement(this, 1, "Hand To Hand", 50));
            AddAcheivement(Achievements[11] = new MeleeKillsAchievement(this, 10, "Brawler", 250));
            AddAcheivement(Achievements[12] = new MeleeKillsAchievement(this, 100, "Deadly Hands", 750));

            AddAcheivement(Achievements[13] = new KillStreakAchievement(this, 3, "Untouchable", 500));
            AddAcheivement(Achievements[14] = new KillStreakAchievement(this, 5, "Unstoppable", 1000));
            AddAcheivement(Achievements[15] = new KillStreakAchievement(this, 10, "Unkillable", 10000));

            AddAcheivement(Achievements[32] = new DeployShieldAchievement(this, 1, "Protected", 250));
            AddAcheivement(Achievements[33] = new UseOpticCamoAchievement(this, 1, "Out Of Sight", 750));
            AddAcheivement(Achievements[34] = new UseTeamKillstreakAchievement(this, 1, "Team Player", 1000));

            // Index 18 reuses the name "Team Player" already given to index 34.
            AddAcheivement(Achievements[18] = new GamesWonAchievement(this, 10, "Team Player", 500));
            AddAcheivement(Achievements[19] = new GamesWonAchievement(this, 100, "Champion", 10000));

            AddAcheivement(Achievements[20] = new PlaceTop3Achievement(this, "Bronze", 250));
            AddAcheivement(Achievements[21] = new PlaceFirstAcheivement(this, 1, "Gold", 1000));
            AddAcheivement(Achievements[22] = new PlaceFirstAcheivement(this, 10, "MVP", 5000));
            AddAcheivement(Achievements[23] = new PlaceFirstAcheivement(this, 100, "Legendary", 10000));
        }

        public override void OnAchieved(AchievementManager<AWPlayerStats>.Achievement achievement)
        {
            if (_game.GameScreen != null)
            {
                _game.GameScreen.HUD.DisplayAcheivement(achievement);
            }

            // The rank is read before points are added so a promotion caused by this achievement
            // can be detected afterwards.
            RankLevels previousRank = RankManager.LocalPlayerRank;

            // Both point totals grow by the same amount; the rank check below reads the rank again
            // after this addition.
            _game.PlayerStats.TotalGamePoints += ((AWAchievement)achievement).Points;
            _game.PlayerStats.HighScoresListPoints += ((AWAchievement)achievement).Points;


            // The HUD calls run only while a game screen exists; points and rank still change
            // without one.
            if (previousRank != RankManager.LocalPlayerRank && _game.GameScreen != null)
                _game.GameScreen.HUD.UnlockedNextRank();
            
            // The base handler runs last, after the HUD, points and rank are updated.
            base.OnAchieved(achievement);
        }
    }
}
