/*
 * Unlocks once the player's OpponentsFlashedAtOnce stat reaches the threshold given at
 * construction. That threshold also picks the description: 1 reads "Flash An Opponent", 3 reads
 * "Flash 3 Opponents At Once". Progress is the stat divided by the threshold, and the progress
 * label is cached between reads.
 */
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Achievements;
using DRARAVAN.CastleMinerZ.Threads;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class FlashGrenadeAchievement : AWAchievement
    {
        // fields
        private int _playersToFlash;

        // constructor
        public FlashGrenadeAchievement(AWAchievementManager manager, int playersToFlash, String name, int points)
            : base(manager, name,
            playersToFlash == 1 ? "Flash An Opponent" : "Flash " + playersToFlash + " Opponents At Once",
            points)
        {
            _playersToFlash = playersToFlash;
        }

        // properties
        protected override bool IsSastified
        {
            get
            {
                return PlayerStats.OpponentsFlashedAtOnce >= _playersToFlash;
            }
        }
        public override float ProgressTowardsUnlock
        {
            // Clamped fraction of the threshold: 2 of 3 gives about 0.667, and 5 of 3 stays at 1.
            get { return MathHelper.Clamp(PlayerStats.OpponentsFlashedAtOnce / (float)_playersToFlash, 0f, 1f); }
        }
        private int _lastAmount = -1;
        private String lastString;

        public override String ProgressTowardsUnlockMessage
        {
            get
            {
                int currentCount = PlayerStats.OpponentsFlashedAtOnce;
                // _lastAmount starts at -1, so the first read builds the label; later reads
                // rebuild it only when the count has changed.
                if (_lastAmount != currentCount)
                {
                    _lastAmount = currentCount;
                    lastString = "(" + currentCount + "/" + _playersToFlash + ") Opponents";
                }
                return lastString;
            }
        }
    }
}
