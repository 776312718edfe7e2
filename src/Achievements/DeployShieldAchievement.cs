using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once the shield killstreak has been deployed the target number of times.
    /// </summary>
    public class DeployShieldAchievement : AWAchievement
    {
        private int _count;

        public DeployShieldAchievement(AWAchievementManager manager, int count, string name, int points)
            : base(manager, name, "Deploy A Shield", points)
        {
            _count = count;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.ShieldsDeployed >= _count; }
        }

        public override float ProgressTowardsUnlock
        {
            // Clamped to 0..1, so going past the target reads as complete.
            get { return MathHelper.Clamp((float)PlayerStats.ShieldsDeployed / (float)_count, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.ShieldsDeployed;
                // Rebuilt only when the count changes; -1 forces the first build.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _count.ToString() + ") Shields Deployed";
                }
                return lastString;
            }
        }
    }
}
