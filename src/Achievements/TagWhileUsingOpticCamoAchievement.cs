/*
 * Unlocks once the TagsWhileUsingOpticCamo stat reaches the tag count given at construction.
 * Progress is the clamped ratio of stat to count, and a "(current/needed) Tags" label is cached
 * between reads.
 */
using System;
using Microsoft.Xna.Framework;
using DRARAVAN.Achievements;
using DRARAVAN.CastleMinerZ.Threads;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class TagWhileUsingOpticCamoAchievement : AWAchievement
    {
        // fields
        private int _tags;

        // constructor
        public TagWhileUsingOpticCamoAchievement(AWAchievementManager manager, int tags, String name, int points)
            : base(manager, name, "Tag Opponent While Using Camo", points)
        {
            _tags = tags;
        }

        // properties
        protected override bool IsSastified
        {
            get { return PlayerStats.TagsWhileUsingOpticCamo >= _tags; }
        }
        public override float ProgressTowardsUnlock
        {
            // With 5 tags needed and 2 made, progress is 0.4; counts past 5 stay at 1.
            get { return MathHelper.Clamp(PlayerStats.TagsWhileUsingOpticCamo / (float)_tags, 0f, 1f); }
        }
        private int _lastAmount = -1;
        private String lastString;

        public override String ProgressTowardsUnlockMessage
        {
            get
            {
                int currentCount = PlayerStats.TagsWhileUsingOpticCamo;
                // Rebuild the label only when the stat differs from the last read; the starting -1
                // forces a build on the first read.
                if (_lastAmount != currentCount)
                {
                    _lastAmount = currentCount;
                    lastString = "(" + currentCount + "/" + _tags + ") Tags";
                }
                return lastString;
            }
        }
    }
}
