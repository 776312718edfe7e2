/*
 * Unlocks when the player has deployed at least the constructor-given number of team killstreaks,
 * which the player sees as Tagstreaks. Progress is reported as a fraction clamped to 0..1 and as
 * cached text.
 */
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class UseTeamKillstreakAchievement : AWAchievement
    {
        private int _teamKillstreaks;        
        public UseTeamKillstreakAchievement(AWAchievementManager manager, int teamKillstreaks, string name, int points)
            : base(manager, name, "Deploy A Team Tagstreak", points)
        {
            _teamKillstreaks = teamKillstreaks;
        }

        protected override bool IsSastified
        {
            get
            {
                return PlayerStats.TeamKillstreaksDeployed >= _teamKillstreaks;
            }
        }
        public override float ProgressTowardsUnlock
        {
            // Float division keeps the fraction: 1 of 2 deployed gives 0.5, where integer division
            // would give 0.
            get { return MathHelper.Clamp((float)PlayerStats.TeamKillstreaksDeployed / (float)_teamKillstreaks, 0, 1); }
        }
        private int _lastAmount = -1;
        private string lastString;
        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                int amount = PlayerStats.TeamKillstreaksDeployed;
                // The message is rebuilt only when the count changes; for example, a count of 1
                // with a threshold of 2 yields "(1/2) Team Tagstreaks".
                if(_lastAmount != amount)
                {
                    _lastAmount = amount;
                    lastString = "(" + amount + "/" + _teamKillstreaks + ") Team Tagstreaks";
                }
                return lastString;
            }
        }
    }
}
