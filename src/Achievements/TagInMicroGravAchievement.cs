/*
 * Represents an achievement that is satisfied once the player's count of tags made while in micro
 * grav reaches the threshold given to the constructor. The satisfied check, the progress fraction
 * and the progress label are all read live from PlayerStats.TagsInMicroGrav. The label string is
 * rebuilt only when that count changes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using DRARAVAN.Drawing;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class TagInMicroGravAchievement : AWAchievement
    {
        private int _tags;
        /// <summary>
        /// Starts at -1 so the first read of the message builds the label, provided the count
        /// itself is not -1.
        /// </summary>
        private int _lastAmount = -1;
        private string lastString;

        public TagInMicroGravAchievement(AWAchievementManager manager, int tags,  string name, int points)
            :base(manager, name, "Tag Opponent While In Micro Grav", points)
        {
            _tags = tags;
        }

        protected override bool IsSastified
        {
            get 
            {
                return PlayerStats.TagsInMicroGrav >= _tags;
            }
        }

        public override float ProgressTowardsUnlock
        {
            get
            {
                // Progress is the ratio of tags to the threshold, clamped to 0..1. For example, 3
                // tags against a threshold of 5 gives 0.6, and 7 tags gives 1.
                return MathHelper.Clamp((float)PlayerStats.TagsInMicroGrav / (float)_tags, 0, 1.0f);
            }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.TagsInMicroGrav;
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount.ToString() + "/" + _tags.ToString() + ") Tags";
                }
                return lastString;
            }
        }
    }
}
