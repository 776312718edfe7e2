/*
 * Announces a local player's teleport by sending its start and end positions. Send sets both
 * vectors and calls DoSend with only the sender. SendData and the receiving override write and
 * read the two Vector3 values in the same order, start then end. Delivery is reliable without
 * ordering.
 */
using System.Linq;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.IO;
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Net
{
    class PlayerTeleportedMessage : AWMessage
    {
        public Vector3 StartLocation;
        public Vector3 EndLocation;

        /// <summary>
        /// Grouped under the killstreak message type rather than as a player update.
        /// </summary>
        public override MessageTypes MessageType
        {
            get { return MessageTypes.KillstreakMessage; }
        }
        
        private PlayerTeleportedMessage() { }

        static public void Send(LocalNetworkGamer from, Vector3 startLocation, Vector3 endLocation)
        {
            PlayerTeleportedMessage message = GetSendInstance<PlayerTeleportedMessage>();

            message.StartLocation = startLocation;

            message.EndLocation = endLocation;

            message.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write(StartLocation);
            writer.Write(EndLocation);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            StartLocation = reader.ReadVector3();
            EndLocation = reader.ReadVector3();
        }
    }
}
