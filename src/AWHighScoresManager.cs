using System.Collections.Generic;
using System.IO;

namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// The high score list: the stats of the best gamers met, highest high-score points first,
    /// merged from what other players send and saved after the local player's stats.
    /// </summary>
    public class AWHighScoresManager
    {
        /// <summary>
        /// Longest the list gets; the lowest entries fall off.
        /// </summary>
        public const int MaxScores = 20;

        public List<AWPlayerStats> Scores = new List<AWPlayerStats>();

        /// <summary>
        /// Merges scores into the list by gamertag. An entry received for a gamer already listed
        /// replaces it only when it carries at least as many high-score points. The local gamer's
        /// entry is always its current stats, whatever was received for it. The list is then
        /// sorted and cut to MaxScores.
        /// </summary>
        public void UpdateScores(List<AWPlayerStats> scores, AWPlayerStats localStats)
        {
            Merge(localStats, true);
            for (int i = 0; i < scores.Count; i++)
            {
                if (scores[i].GamerTag != localStats.GamerTag)
                {
                    Merge(scores[i], false);
                }
            }

            Scores.Sort(AWPlayerStats.CompareByScore);
            if (Scores.Count > MaxScores)
            {
                Scores.RemoveRange(MaxScores, Scores.Count - MaxScores);
            }
        }

        private void Merge(AWPlayerStats stats, bool always)
        {
            int index = Scores.FindIndex(s => s.GamerTag == stats.GamerTag);
            if (index < 0)
            {
                Scores.Add(stats);
            }
            else if (always || stats.HighScoresListPoints >= Scores[index].HighScoresListPoints)
            {
                Scores[index] = stats;
            }
        }

        /// <summary>
        /// Removes every entry of the gamer (banned gamers leave the list).
        /// </summary>
        public void DeleteGamer(string gamerTag)
        {
            Scores.RemoveAll(s => s.GamerTag == gamerTag);
        }

        /// <summary>
        /// The entry count, then each entry in the AWPlayerStats layout.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(Scores.Count);
            for (int i = 0; i < Scores.Count; i++)
            {
                Scores[i].Save(writer);
            }
        }

        /// <summary>
        /// Reads what Save wrote, replacing the list.
        /// </summary>
        public void Load(BinaryReader reader)
        {
            Scores.Clear();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                AWPlayerStats stats = new AWPlayerStats();
                stats.Load(reader);
                Scores.Add(stats);
            }
        }
    }
}
