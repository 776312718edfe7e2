// Stand-in for the absent DRARAVAN engine's AuthorData: a versioned block of data from the game's author (kept encrypted).
using System.IO;

namespace DRARAVAN.Net
{
    /// <summary>
    /// A version number and the author's encrypted bytes (SecurityTools.DecryptData opens them).
    /// Stored as: version (int), byte count (int), bytes.
    /// </summary>
    public class AuthorData
    {
        /// <summary>Gets the version; a higher version replaces a lower one.</summary>
        public int Version { get; private set; }

        /// <summary>Gets the encrypted bytes.</summary>
        public byte[] Data { get; private set; }

        /// <summary>Reads what Write wrote.</summary>
        public void Read(BinaryReader reader)
        {
            Version = reader.ReadInt32();
            Data = reader.ReadBytes(reader.ReadInt32());
        }

        /// <summary>Writes the version and the bytes.</summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(Version);
            writer.Write(Data.Length);
            writer.Write(Data);
        }
    }
}
