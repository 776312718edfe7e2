// Stand-in for the absent DRARAVAN engine's binary I/O extensions: Vector3 read/write on BinaryReader/BinaryWriter.
using System.IO;
using Microsoft.Xna.Framework;

namespace DRARAVAN.IO
{
    /// <summary>
    /// Reads and writes XNA types as plain floats.
    /// </summary>
    public static class BinaryIOExtensions
    {
        /// <summary>Writes X, Y and Z.</summary>
        public static void Write(this BinaryWriter writer, Vector3 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
            writer.Write(value.Z);
        }

        /// <summary>Reads what Write(Vector3) wrote.</summary>
        public static Vector3 ReadVector3(this BinaryReader reader)
        {
            float x = reader.ReadSingle();
            float y = reader.ReadSingle();
            float z = reader.ReadSingle();
            return new Vector3(x, y, z);
        }
    }
}
