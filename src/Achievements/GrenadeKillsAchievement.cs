using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once grenade tags reach the target count.
    /// </summary>
    public class GrenadeKillsAchievement : AWAchievement
    {
        private int _kills;

        public GrenadeKillsAchievement(AWAchievementManager manager, int kills, string name, int points)
            : base(manager, name, "Tag " + kills.ToString() + (kills == 1 ? " Enemy With A Grenade" : " Enemies With Grenades"), points)
        {
            _kills = kills;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.GrenadeKills >= _kills; }
        }

        public override float ProgressTowardsUnlock
        {
            // Clamped to 0..1, so going past the target reads as complete.
            get { return MathHelper.Clamp((float)PlayerStats.GrenadeKills / (float)_kills, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.GrenadeKills;
                // Rebuilt only when the count changes; -1 forces the first build.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _kills.ToString() + ") Tags";
                }
                return lastString;
            }
        }
    }
}
