// Stand-in for XNA 4.0's Net PacketWriter and PacketReader, which MonoGame lacks: a binary writer and reader over one packet's bytes.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Writes one packet. LocalNetworkGamer.SendData sends what was written and empties the writer.
    /// Vector3 values go through BinaryIOExtensions.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>
        /// Returns the bytes written and empties the writer.
        /// </summary>
        internal byte[] TakePacket()
        {
            Flush();
            byte[] data = ((MemoryStream)BaseStream).ToArray();
            BaseStream.SetLength(0);
            return data;
        }
    }

    /// <summary>
    /// Reads one packet, filled by LocalNetworkGamer.ReceiveData. Vector3 values go through
    /// BinaryIOExtensions.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        /// <summary>
        /// Replaces the reader's contents with a received packet and rewinds it.
        /// </summary>
        internal void SetPacket(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }
}
