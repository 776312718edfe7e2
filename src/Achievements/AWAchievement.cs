namespace DRARAVAN.AvatarWarfare.Achievements
{
    /// <summary>
    /// An award of this game: an engine achievement over AWPlayerStats that is worth points
    /// (added to the player's game and high-score points when it unlocks).
    /// </summary>
    public abstract class AWAchievement : AchievementManager<AWPlayerStats>.Achievement
    {
        /// <summary>
        /// Points the award gives when it unlocks.
        /// </summary>
        public int Points { get; private set; }

        protected AWAchievement(AWAchievementManager manager, string name, string description, int points)
            : base(manager, name, description)
        {
            Points = points;
        }
    }
}
