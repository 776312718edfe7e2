// Stand-in for XNA 4.0's Net PacketWriter and PacketReader, which MonoGame lacks: a binary writer and reader over one packet's bytes.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Writes one packet. LocalNetworkGamer.SendData sends what was written and empties the writer.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : this(0)
        {
        }

        public PacketWriter(int capacity)
            : base(new MemoryStream(capacity))
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
            set { BaseStream.SetLength(value); }
        }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public void Write(Vector3 value)
        {
            Write(value.X);
            Write(value.Y);
            Write(value.Z);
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
    /// Reads one packet, filled by LocalNetworkGamer.ReceiveData.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : this(0)
        {
        }

        public PacketReader(int capacity)
            : base(new MemoryStream(capacity))
        {
        }

        public int Length
        {
            get { return (int)BaseStream.Length; }
        }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public Vector3 ReadVector3()
        {
            float x = ReadSingle();
            float y = ReadSingle();
            float z = ReadSingle();
            return new Vector3(x, y, z);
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
