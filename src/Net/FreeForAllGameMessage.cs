using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Sent by the host when the session falls back to free for all; carries no payload, its
    /// arrival alone puts every player on its own side.
    /// </summary>
    public class FreeForAllGameMessage : Message
    {
        private FreeForAllGameMessage()
        {
        }

        public static void Send(LocalNetworkGamer from)
        {
            FreeForAllGameMessage message = GetSendInstance<FreeForAllGameMessage>();
            message.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
        }

        protected override void SendData(BinaryWriter writer)
        {
        }
    }
}
