using System.IO;
using DRARAVAN.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Where one of the sender's grenades is and how it moves, sent with each player update so the
    /// remote copies follow the thrower's simulation.
    /// </summary>
    public class GrenadeUpdateMessage : AWMessage
    {
        public int ID;
        public Vector3 Location;
        public Vector3 Velocity;

        private GrenadeUpdateMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, int id, Vector3 location, Vector3 velocity)
        {
            GrenadeUpdateMessage message = GetSendInstance<GrenadeUpdateMessage>();
            message.ID = id;
            message.Location = location;
            message.Velocity = velocity;
            message.DoSend(from);
        }

        /// <summary>
        /// Not echoed: the thrower already holds its own grenades.
        /// </summary>
        public override bool Echo
        {
            get { return false; }
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override SendDataOptions SendDataOptions
        {
            // Sent every network frame, so a lost one is replaced by the next; in order so a late
            // one cannot move the grenade back.
            get { return SendDataOptions.InOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Same order and widths as SendData; the id is one byte, as in GrenadeStateMessage.
            ID = reader.ReadByte();
            Location = reader.ReadVector3();
            Velocity = reader.ReadVector3();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)ID);
            writer.Write(Location);
            writer.Write(Velocity);
        }
    }
}
