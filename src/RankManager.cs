namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Ranks from points: each rank needs more total game points than the one before, and the
    /// local player holds the highest rank its points reach.
    /// </summary>
    public static class RankManager
    {
        /// <summary>
        /// Display names in RankLevels order; the second step of a title carries "II".
        /// </summary>
        private static readonly string[] _rankNames = new string[]
        {
            "Private",
            "Private First Class",
            "Corporal",
            "Sergeant",
            "Staff Sergeant",
            "Sergeant First Class",
            "Master Sergeant",
            "Master Sergeant II",
            "First Sergeant",
            "First Sergeant II",
            "Sergeant Major",
            "Sergeant Major II",
            "Command Sergeant Major",
            "Command Sergeant Major II",
            "Second Lieutenant",
            "Second Lieutenant II",
            "First Lieutenant",
            "First Lieutenant II",
            "Captain",
            "Captain II",
            "Major",
            "Major II",
            "Lieutenant Colonel",
            "Lieutenant Colonel II",
            "Colonel",
            "Colonel II",
            "Brigadier General",
            "Brigadier General II",
            "Major General",
            "Major General II",
            "Lieutenant General",
            "Lieutenant General II",
            "General",
            "General II",
            "Commander",
        };

        /// <summary>
        /// Total game points a rank needs: 250 * r * (r + 1) for rank number r, so the gap to the
        /// next rank grows by 500 each time (Private 0, Private First Class 500, Corporal 1500,
        /// Sergeant 3000 ... Commander 297500).
        /// </summary>
        private static int PointsForRank(int rank)
        {
            return 250 * rank * (rank + 1);
        }

        /// <summary>
        /// The local player's rank from the total game points in its stats.
        /// </summary>
        public static RankLevels LocalPlayerRank
        {
            get
            {
                int points = AvatarWarfareGame.Instance.PlayerStats.TotalGamePoints;
                int rank = 0;
                while (rank + 1 < (int)RankLevels.Count && points >= PointsForRank(rank + 1))
                {
                    rank++;
                }
                return (RankLevels)rank;
            }
        }

        /// <summary>
        /// The display name of a rank.
        /// </summary>
        public static string RankString(RankLevels rank)
        {
            return _rankNames[(int)rank];
        }
    }
}
