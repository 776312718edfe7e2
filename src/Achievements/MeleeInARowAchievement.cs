using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once the best run of melee tags without another kind of tag between them reaches the target.
    /// </summary>
    public class MeleeInARowAchievement : AWAchievement
    {
        private int _count;

        public MeleeInARowAchievement(AWAchievementManager manager, int count, string name, int points)
            : base(manager, name, "Melee " + count.ToString() + " Enemies In A Row", points)
        {
            _count = count;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.MeleeKillsInARow >= _count; }
        }

        public override float ProgressTowardsUnlock
        {
            // Clamped to 0..1, so going past the target reads as complete.
            get { return MathHelper.Clamp((float)PlayerStats.MeleeKillsInARow / (float)_count, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.MeleeKillsInARow;
                // Rebuilt only when the count changes; -1 forces the first build.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _count.ToString() + ") Melee Tags In A Row";
                }
                return lastString;
            }
        }
    }
}
