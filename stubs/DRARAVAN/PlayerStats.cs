// Stand-in for the absent DRARAVAN engine's PlayerStats: a player's saved statistics with a versioned binary layout.
using System.IO;

namespace DRARAVAN
{
    /// <summary>
    /// Base of a game's player statistics. The stored layout is: version (int), gamertag (string), then the
    /// game's own data (SaveData / LoadData).
    /// </summary>
    public abstract class PlayerStats
    {
        /// <summary>Gets or sets the gamertag these statistics belong to.</summary>
        public string GamerTag { get; set; }

        /// <summary>Gets the version of the layout SaveData writes; raise it when the layout changes.</summary>
        public virtual int Version
        {
            get { return 1; }
        }

        /// <summary>Writes the version, the gamertag and the game's data.</summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(Version);
            writer.Write(GamerTag ?? string.Empty);
            SaveData(writer);
        }

        /// <summary>Reads what Save wrote; LoadData gets the version the data was written with.</summary>
        public void Load(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            GamerTag = reader.ReadString();
            LoadData(reader, version);
        }

        protected abstract void SaveData(BinaryWriter writer);

        protected abstract void LoadData(BinaryReader reader, int version);
    }
}
