/*
 * Unlocks once PlayerStats.SingleGrenadeKills reaches the target passed to the constructor, which
 * also builds the description text from that target. Progress is the ratio of the two, clamped to
 * 0–1. The progress message is rebuilt only when the count changes.
 */
using System;
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    class SingleGrenadeKillsAchievement : AWAchievement
    {
        int _singleGrenadeKills;
        /// <summary>
        /// Starts at -1 so the first read of ProgressTowardsUnlockMessage finds a mismatch and
        /// builds lastString for any count other than -1.
        /// </summary>
        int _lastAmount = -1;
        string lastString;

        public SingleGrenadeKillsAchievement(AWAchievementManager manager, int singleGrenadeKills, string name, int points)
            : base(manager, name, "Tag " + singleGrenadeKills.ToString() + " Enemies With A Single Grenade", points)
        {
            _singleGrenadeKills = singleGrenadeKills;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.SingleGrenadeKills >= _singleGrenadeKills; }
        }

        public override float ProgressTowardsUnlock
        {
            // Example: 2 kills toward a target of 3 gives 0.667, while 5 toward 3 gives 1.667,
            // which is clamped to 1.
            get { return MathHelper.Clamp( (float)PlayerStats.SingleGrenadeKills / (float)_singleGrenadeKills, 0, 1); }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int currAmount = PlayerStats.SingleGrenadeKills;

                if (_lastAmount != currAmount)
                {
                    _lastAmount = currAmount;
 
                    lastString = "(" + currAmount.ToString() + "/" + _singleGrenadeKills.ToString() + ") Tags";
                }

                return lastString;
            }
        }
    }
}
