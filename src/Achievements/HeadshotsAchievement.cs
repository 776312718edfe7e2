/*
 * Achievement unlocked when the player's lifetime Headshots stat reaches a fixed threshold, with a
 * progress fraction and a cached progress text.
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    class HeadshotsAchievement : AWAchievement
    {
        private int _headshots;

        /// <summary>
        /// The description is singular only for a threshold of 1; a threshold of 10 yields "10
        /// Headshots".
        /// </summary>
        public HeadshotsAchievement(AWAchievementManager manager, int headshots, string name, int points)
            : base(manager, name, headshots + (headshots == 1 ? " Headshot" :
            " Headshots"), points)
        {
            _headshots = headshots;
        }

        protected override bool IsSastified
        {
            get
            {
                return PlayerStats.Headshots >= _headshots;
            }
        }

        public override float ProgressTowardsUnlock
        {
            get
            {
                // Ratio clamped to the range 0 to 1: 4 of 10 gives 0.4, and 15 of 10 gives 1.
                return MathHelper.Clamp((float)PlayerStats.Headshots /
                    (float)_headshots, 0, 1f);
            }
        }

        /// <summary>
        /// Starts at -1 so the first read always builds the text; later reads rebuild it only when
        /// the headshot count changes.
        /// </summary>
        private int _lastAmount = -1;
        string lastString;
        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int currentAmount = PlayerStats.Headshots;

                if (_lastAmount != currentAmount)
                {
                    _lastAmount = currentAmount;
                    lastString = "(" + currentAmount + "/" + _headshots + ") Headshots";
                }

                return lastString;
            }
        }
    }
}
