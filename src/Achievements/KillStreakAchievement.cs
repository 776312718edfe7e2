using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once the highest tag streak (tags in one life) reaches the target.
    /// </summary>
    public class KillStreakAchievement : AWAchievement
    {
        private int _streak;

        public KillStreakAchievement(AWAchievementManager manager, int streak, string name, int points)
            : base(manager, name, "Get A " + streak.ToString() + " Tag Streak", points)
        {
            _streak = streak;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.HighestKillStreak >= _streak; }
        }

        public override float ProgressTowardsUnlock
        {
            // Clamped to 0..1, so going past the target reads as complete.
            get { return MathHelper.Clamp((float)PlayerStats.HighestKillStreak / (float)_streak, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.HighestKillStreak;
                // Rebuilt only when the count changes; -1 forces the first build.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _streak.ToString() + ") Tags In A Row";
                }
                return lastString;
            }
        }
    }
}
