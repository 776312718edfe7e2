/*
 * Unlocks once the player's count of shields taken down with an ECM grenade reaches the threshold
 * given at construction. Progress is reported both as a fraction clamped to 0..1 and as cached
 * "(count/threshold) Shields" text.
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class ECMTakeDownShieldAchievement : AWAchievement
    {
        private int _shieldsToTakeDown;        
        public ECMTakeDownShieldAchievement(AWAchievementManager manager, int shieldsToTakeDown, string name, int points)
            : base(manager, name, "Take Down Shield With ECM Grenade", points)
        {
            _shieldsToTakeDown = shieldsToTakeDown;
        }

        protected override bool IsSastified
        {
            get
            {
                return PlayerStats.ShieldsTakenDownWithECMGrenade >= _shieldsToTakeDown;
            }
        }
        public override float ProgressTowardsUnlock
        {
            // Example: 3 shields toward 5 gives 0.6; 7 toward 5 gives 1.4, which is clamped to 1.
            get { return MathHelper.Clamp((float)PlayerStats.ShieldsTakenDownWithECMGrenade / (float)_shieldsToTakeDown, 0, 1); }
        }
        /// <summary>
        /// Starting at -1 makes the first read build the message, unless the count itself is -1.
        /// </summary>
        private int _lastAmount = -1;
        private string lastString;
        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.ShieldsTakenDownWithECMGrenade;
                // The string is rebuilt only when the count changes, so repeated reads return the
                // same instance without concatenating again.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount + "/" + _shieldsToTakeDown + ") Shields";
                }
                return lastString;
            }
        }
    }
}
