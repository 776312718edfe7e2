/*
 * Exercises AWHighScoresManager directly, without the running game. One test merges a received
 * list with the stored one and the local stats, then deletes a gamer. The other overfills the list
 * and round-trips it through Save and Load on a memory stream.
 */
using System.Collections.Generic;
using System.IO;
using DRARAVAN.AvatarWarfare;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The high score list that the high score messages and the save file carry.
    /// </summary>
    public class HighScoreTests
    {
        static AWPlayerStats Stats(string gamerTag, int points)
        {
            AWPlayerStats stats = new AWPlayerStats();
            stats.GamerTag = gamerTag;
            stats.HighScoresListPoints = points;
            return stats;
        }

        [Fact]
        public void MergingKeepsEachGamersHigherEntryAndTheLocalStatsBestFirst()
        {
            AWHighScoresManager scores = new AWHighScoresManager();
            AWPlayerStats local = Stats("Me", 10);
            scores.Scores.Add(Stats("A", 45));
            // Traced: the stored A 45 beats the received A 40, and the received Me 999 gives way
            // to the local object at 10. Sorting highest first then gives B 50, A 45, Me 10.
            scores.UpdateScores(new List<AWPlayerStats> { Stats("Me", 999), Stats("A", 40), Stats("B", 50) }, local);

            Assert.Equal(new[] { "B", "A", "Me" }, scores.Scores.ConvertAll(s => s.GamerTag));
            Assert.Equal(45, scores.Scores[1].HighScoresListPoints);
            // The entry for the local gamer is the local stats object itself, not the received
            // copy.
            Assert.Same(local, scores.Scores[2]);

            scores.DeleteGamer("A");
            Assert.Equal(new[] { "B", "Me" }, scores.Scores.ConvertAll(s => s.GamerTag));
        }

        [Fact]
        public void TheListKeepsOnlyTheBestAndSurvivesSaving()
        {
            AWHighScoresManager scores = new AWHighScoresManager();
            List<AWPlayerStats> received = new List<AWPlayerStats>();
            // MaxScores + 5 received entries plus Me make MaxScores + 6 candidates. Keeping
            // MaxScores of them drops the six lowest, points 0 to 5, which the assertion below
            // checks.
            for (int i = 0; i < AWHighScoresManager.MaxScores + 5; i++)
                received.Add(Stats("G" + i, i));
            scores.UpdateScores(received, Stats("Me", 100));
            Assert.Equal(AWHighScoresManager.MaxScores, scores.Scores.Count);
            Assert.Equal("Me", scores.Scores[0].GamerTag);
            Assert.DoesNotContain(scores.Scores, s => s.HighScoresListPoints < 6);

            MemoryStream stream = new MemoryStream();
            // Saves into a memory stream and rewinds it so Load reads back the same bytes.
            scores.Save(new BinaryWriter(stream));
            stream.Position = 0;
            AWHighScoresManager loaded = new AWHighScoresManager();
            loaded.Load(new BinaryReader(stream));
            Assert.Equal(scores.Scores.ConvertAll(s => s.GamerTag + s.HighScoresListPoints), loaded.Scores.ConvertAll(s => s.GamerTag + s.HighScoresListPoints));
            // Load must consume exactly the bytes Save wrote, ending at the stream's end.
            Assert.Equal(stream.Length, stream.Position);
        }
    }
}
