using System.IO;
using DRARAVAN.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Sent by the shooter's machine when one of its rockets hits: which rocket (its id among the
    /// sender's rockets) and where it blew up. Every machine, the shooter's too, removes it there.
    /// </summary>
    public class DetonateRocketMessage : Message
    {
        public int RocketID;
        public Vector3 Position;

        private DetonateRocketMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, int rocketID, Vector3 position)
        {
            DetonateRocketMessage message = GetSendInstance<DetonateRocketMessage>();
            message.RocketID = rocketID;
            message.Position = position;
            message.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            RocketID = reader.ReadInt32();
            Position = reader.ReadVector3();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write(RocketID);
            writer.Write(Position);
        }
    }
}
