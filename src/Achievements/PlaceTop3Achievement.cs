/*
 * Achievement met once the player stats show a top-3 finish. Progress is all or nothing: 1 when
 * placed and 0 otherwise, with a message for each state.
 */
namespace DRARAVAN.AvatarWarfare.Achievements
{
    public class PlaceTop3Achievement : AWAchievement
    {
        public PlaceTop3Achievement(AWAchievementManager manager, string name, int points)
            : base(manager, name, "Place In Top 3", points)
        {

        }

        protected override bool IsSastified
        {
            get { return PlayerStats.PlaceTop3; }
        }

        public override float ProgressTowardsUnlock
        {
            get { return PlayerStats.PlaceTop3 ? 1 : 0; }
        }

        public override string ProgressTowardsUnlockMessage
        {
            get
            {
                return PlayerStats.PlaceTop3 ? "Placed In Top 3" : "Have Not Placed In Top 3";
            }
        }
    }
}
