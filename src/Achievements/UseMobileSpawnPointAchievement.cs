/*
 * Unlocks an achievement once PlayerStats.SpawnPointsUsed reaches the constructor's target,
 * although the description text stays fixed whatever the target is. The progress fraction and the
 * cached progress message both read that stat. The message is rebuilt only when the stat differs
 * from the last value seen.
 */
using DRARAVAN.Timers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class UseMobileSpawnPointAchievement : AWAchievement
    {
        int _spawnPointsUsed;
        string lastString;
        /// <summary>
        /// The -1 sentinel makes the first read of the message build lastString, as long as the
        /// stat is non-negative.
        /// </summary>
        int _lastAmount = -1;
        public UseMobileSpawnPointAchievement(AWAchievementManager manager, int spawnPointsUsed, string name, int points)
            : base(manager, name,"Use A Mobile Spawn Point", points)
        {
            _spawnPointsUsed = spawnPointsUsed;
        }

        protected override bool IsSastified
        {
            get
            {
                return PlayerStats.SpawnPointsUsed >= _spawnPointsUsed;
            }
        }

        public override float ProgressTowardsUnlock
        {
            get
            {
                // For a target of 1, a single use gives 1.0, and Clamp keeps extra uses at 1.
                return MathHelper.Clamp(PlayerStats.SpawnPointsUsed / (float)_spawnPointsUsed, 0, 1);
            }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get 
            {
                int amount = PlayerStats.SpawnPointsUsed;
                // The string is rebuilt only on a change, for example from "(0/1) Spawn Points" to
                // "(1/1) Spawn Points".
                if (_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount + "/" + _spawnPointsUsed + ") Spawn Points";

                }
                return lastString; }
        }
        
    }
}
