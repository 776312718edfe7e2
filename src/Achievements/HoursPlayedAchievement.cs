using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once the total play time reaches the given number of whole hours.
    /// </summary>
    public class HoursPlayedAchievement : AWAchievement
    {
        private int _hours;

        public HoursPlayedAchievement(AWAchievementManager manager, int hours, string name, int points)
            : base(manager, name, "Play For " + hours.ToString() + (hours == 1 ? " Hour" : " Hours"), points)
        {
            _hours = hours;
        }

        protected override bool IsSastified
        {
            get { return (int)PlayerStats.PlayTime.TotalHours >= _hours; }
        }

        public override float ProgressTowardsUnlock
        {
            // Part hours count here, so the bar moves between whole hours; clamped to 0..1.
            get { return MathHelper.Clamp((float)PlayerStats.PlayTime.TotalHours / (float)_hours, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = (int)PlayerStats.PlayTime.TotalHours;
                // Rebuilt only when the count changes; -1 forces the first build.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _hours.ToString() + ") Hours Played";
                }
                return lastString;
            }
        }
    }
}
