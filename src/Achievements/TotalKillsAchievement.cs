/*
 * Defines three achievements, each tied to one counter on PlayerStats and a threshold passed to
 * its constructor. An achievement is satisfied once the counter reaches the threshold. Progress is
 * the counter divided by the threshold, clamped to the range 0 to 1. The "(current/target)"
 * message is cached and rebuilt only when the counter has changed since the last read.
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class TotalKillsAchievement : AWAchievement
    {
        private int _kills;

        public TotalKillsAchievement(AWAchievementManager manager, int kills, string name, int points)
            : base(manager, name, "Score " + kills.ToString() + (kills == 1 ? " Tag" : " Tags"), points)
        {
            _kills = kills;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.TotalKills >= _kills; }
        }

        private string lastString;
        /// <summary>
        /// This starts at -1, so the first read with any non-negative count builds the message.
        /// </summary>
        private int _lastAmount = -1;

        public override float ProgressTowardsUnlock
        {
            // For example, with a threshold of 50, 20 kills give 0.4 and 75 kills clamp to 1.
            get { return MathHelper.Clamp((float)PlayerStats.TotalKills / (float)_kills, 0f, 1f); }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int kills = PlayerStats.TotalKills;
                // The string is rebuilt only when the count differs from the last one seen, so
                // repeated reads with no change return the cached text.
                if (_lastAmount != kills)
                {
                    _lastAmount = kills;
                    lastString = "(" + kills.ToString() + "/" + _kills.ToString() + ") Tags";
                }
                return lastString;
            }
        }
    }

    internal class MeleeKillsAchievement : AWAchievement
    {
        private int _meleeKills;
        public MeleeKillsAchievement(AWAchievementManager manager, int meleeKills, string name, int points)
            : base(manager, name, "Melee " + meleeKills.ToString() + (meleeKills == 1 ? " Enemy" : " Enemies"), points)
        {
            _meleeKills = meleeKills;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.MeleeKills >= _meleeKills; }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override float ProgressTowardsUnlock
        {
            get { return MathHelper.Clamp((float)PlayerStats.MeleeKills / (float)_meleeKills, 0f, 1f); }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int meleeKills = PlayerStats.MeleeKills;
                if (_lastAmount != meleeKills)
                {
                    _lastAmount = meleeKills;
                    lastString = "(" + meleeKills.ToString() + "/" + _meleeKills.ToString() + ") Tags";
                }
                return lastString;
            }
        }
    }

    public class TagWithReflectedShotAchievement : AWAchievement
    {
        private int _tags;

        public TagWithReflectedShotAchievement(AWAchievementManager manager, int tags, string name, int points)
            : base(manager, name, "Tag Opponent With Reflected Shot", points)
        {
            _tags = tags;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.TagsWithReflectedShot >= _tags; }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override float ProgressTowardsUnlock
        {
            get { return MathHelper.Clamp((float)PlayerStats.TagsWithReflectedShot / (float)_tags, 0f, 1f); }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int tags = PlayerStats.TagsWithReflectedShot;
                if (_lastAmount != tags)
                {
                    _lastAmount = tags;
                    lastString = "(" + tags.ToString() + "/" + _tags.ToString() + ") Tags";
                }
                return lastString;
            }
        }
    }
}
