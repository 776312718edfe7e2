/*
 * Unlocks an achievement once PlayerStats.PlacedFirst reaches the target passed to the
 * constructor. The target also sets the description text, with singular or plural wording. The
 * progress fraction and the progress message both read that same stat, and the message string is
 * rebuilt only when the count changes.
 */
using DRARAVAN.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class PlaceFirstAcheivement : AWAchievement
    {
        private int _timesInFirst;
        private string lastString;
        /// <summary>
        /// Starts at -1 so that the first read of the message cannot match a non-negative count,
        /// which forces lastString to be built.
        /// </summary>
        private int _lastAmount = -1;

        public PlaceFirstAcheivement(AWAchievementManager manager, int timesInFirst, string name, int points)
            : base(manager, name, "Place First " + timesInFirst +  (timesInFirst == 1 ? " Time" : " Times") , points)
        {
            _timesInFirst = timesInFirst;
        }

        protected override bool IsSastified
        {
            get
            {
               return PlayerStats.PlacedFirst >= _timesInFirst;
            }
        }

        public override float ProgressTowardsUnlock
        {
            get
            {
                // With 2 first places toward 5 this gives 0.4, and Clamp holds the value at 1 once
                // the target is passed.
                return MathHelper.Clamp(PlayerStats.PlacedFirst / (float)_timesInFirst, 0, 1);
            }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get 
            {
                int amount = PlayerStats.PlacedFirst;
                // Rebuilding only on a change avoids a new string allocation on each read while
                // the count stays the same.
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount + "/" + _timesInFirst + ") First Places";

                }
                return lastString; }
        }
        
    }
}
