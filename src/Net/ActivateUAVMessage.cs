/*
 * Sends a reliable network message with no payload, tagged with the killstreak message type. The
 * type alone carries the meaning, so SendData and RecieveData are empty, and instances come from
 * Message.GetSendInstance rather than the private constructor.
 */
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Net;
using System.IO;

namespace DRARAVAN.AvatarWarfare.Net
{
    class ActivateUAVMessage : AWMessage
    {
        public override MessageTypes MessageType
        {
            get { return MessageTypes.KillstreakMessage; }
        }

        private ActivateUAVMessage()
        {
        }

        public static void Send(LocalNetworkGamer from)
        {
            ActivateUAVMessage message = Message.GetSendInstance<ActivateUAVMessage>();

            message.DoSend(from);
        }

        protected override void RecieveData(BinaryReader reader)
        {
        }

        protected override void SendData(BinaryWriter writer)
        {
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }
    }
}
