using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// Unlocks once tags on stunned opponents reach the target.
    /// </summary>
    public class TagStunnedOpponentAchievement : AWAchievement
    {
        private int _tags;

        public TagStunnedOpponentAchievement(AWAchievementManager manager, int tags, string name, int points)
            : base(manager, name, "Tag A Stunned Opponent", points)
        {
            _tags = tags;
        }

        protected override bool IsSastified
        {
            get { return PlayerStats.StunnedOpponentTags >= _tags; }
        }

        public override float ProgressTowardsUnlock
        {
            // Clamped to 0..1, so going past the target reads as complete.
            get { return MathHelper.Clamp((float)PlayerStats.StunnedOpponentTags / (float)_tags, 0f, 1f); }
        }

        private string lastString;
        private int _lastAmount = -1;

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.StunnedOpponentTags;
                // Rebuilt only when the count changes; -1 forces the first build.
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
