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
            int version = reader.ReadInt32();
            int length = reader.ReadInt32();
            byte[] data = reader.ReadBytes(length);
            if (length < 0 || data.Length != length)
            {
                throw new EndOfStreamException("The author data is cut short.");
            }
            Version = version;
            Data = data;
        }

        /// <summary>Writes the version and the bytes.</summary>
        public void Write(BinaryWriter writer)
        {
            byte[] data = Data ?? new byte[0];
            writer.Write(Version);
            writer.Write(data.Length);
            writer.Write(data);
        }
    }
}
