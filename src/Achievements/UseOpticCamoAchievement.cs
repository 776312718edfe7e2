using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once the optic camouflage killstreak has been used the target number of times.
    /// </summary>
    public class UseOpticCamoAchievement : AWAchievement
    {
        private int _count;

        public UseOpticCamoAchievement(AWAchievementManager manager, int count, string name, int points)
            : base(manager, name, "Use Optic Camo", points)
        {
            _count = count;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.OpticCamosUsed >= _count; }
        }

        public override float ProgressTowardsUnlock
        {
            // Clamped to 0..1, so going past the target reads as complete.
            get { return MathHelper.Clamp((float)PlayerStats.OpticCamosUsed / (float)_count, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.OpticCamosUsed;
                // Rebuilt only when the count changes; -1 forces the first build.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _count.ToString() + ") Optic Camos Used";
                }
                return lastString;
            }
        }
    }
}
