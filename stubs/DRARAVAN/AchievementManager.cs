// Stand-in for the absent DRARAVAN engine's AchievementManager: achievements unlocked from a player's statistics.
using System.Collections.Generic;

namespace DRARAVAN
{
    /// <summary>
    /// What the game base checks every frame (the active achievement manager).
    /// </summary>
    internal interface IAchievementTracker
    {
        void CheckAchievements();
    }

    /// <summary>
    /// Holds a player's achievements. CreateAcheivements runs once, from the constructor. Every frame the game
    /// base checks each achievement not yet achieved; the first time its condition holds it is marked achieved
    /// and OnAchieved is called. Achievements the statistics already satisfy when they are added count as
    /// achieved from the start, without OnAchieved, so nothing is awarded twice across restarts.
    /// </summary>
    public class AchievementManager<T> : IAchievementTracker where T : PlayerStats
    {
        private readonly T _playerStats;
        private readonly List<Achievement> _achievements = new List<Achievement>();

        public AchievementManager(T playerStats)
        {
            _playerStats = playerStats;
            CreateAcheivements();

            // The most recently made manager is the one of the current player.
            if (DRARAVANGame.Instance != null)
            {
                DRARAVANGame.Instance.ActiveAchievements = this;
            }
        }

        /// <summary>Gets the number of achievements added.</summary>
        public int Count
        {
            get { return _achievements.Count; }
        }

        /// <summary>Gets an achievement by the order it was added in.</summary>
        public Achievement this[int index]
        {
            get { return _achievements[index]; }
        }

        /// <summary>Adds an achievement; one the statistics already satisfy counts as achieved at once.</summary>
        public void AddAcheivement(Achievement achievement)
        {
            achievement.Achieved = achievement.CheckSatisfied();
            _achievements.Add(achievement);
        }

        /// <summary>Adds the achievements (called once, from the constructor).</summary>
        public virtual void CreateAcheivements()
        {
        }

        /// <summary>Called once when an achievement becomes achieved during play.</summary>
        public virtual void OnAchieved(Achievement achievement)
        {
        }

        void IAchievementTracker.CheckAchievements()
        {
            for (int i = 0; i < _achievements.Count; i++)
            {
                Achievement achievement = _achievements[i];
                if (!achievement.Achieved && achievement.CheckSatisfied())
                {
                    achievement.Achieved = true;
                    OnAchieved(achievement);
                }
            }
        }

        /// <summary>
        /// One achievement: a name, a description, and a condition on the player's statistics.
        /// </summary>
        public abstract class Achievement
        {
            private readonly AchievementManager<T> _manager;
            private readonly string _name;
            private readonly string _description;

            protected Achievement(AchievementManager<T> manager, string name, string description)
            {
                _manager = manager;
                _name = name;
                _description = description;
            }

            /// <summary>Gets the statistics the condition reads.</summary>
            public T PlayerStats
            {
                get { return _manager._playerStats; }
            }

            /// <summary>Gets the achievement's name.</summary>
            public string Name
            {
                get { return _name; }
            }

            /// <summary>Gets what the player has to do.</summary>
            public string Description
            {
                get { return _description; }
            }

            /// <summary>Gets whether the achievement has been achieved.</summary>
            public bool Achieved { get; internal set; }

            /// <summary>Gets whether the statistics meet the condition.</summary>
            protected abstract bool IsSastified { get; }

            /// <summary>Gets the progress toward the condition, 0 to 1.</summary>
            public abstract float ProgressTowardsUnlock { get; }

            /// <summary>Gets the progress as text, e.g. "(3/10) Games Won".</summary>
            public abstract string ProgressTowardsUnlockMessage { get; }

            internal bool CheckSatisfied()
            {
                return IsSastified;
            }
        }
    }
}
