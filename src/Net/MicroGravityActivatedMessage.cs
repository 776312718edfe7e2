/*
 * A reliable message with no payload, obtained from GetSendInstance and sent with DoSend from a
 * local gamer; its arrival is the whole signal. It derives from AWMessage and reports
 * KillstreakMessage as its MessageType rather than a type of its own.
 */
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class MicroGravityActivatedMessage : AWMessage
    {
        public override MessageTypes MessageType
        {
            get { return MessageTypes.KillstreakMessage; }
        }

        private MicroGravityActivatedMessage()
        {
        }

        public static void Send(LocalNetworkGamer from)
        {
            MicroGravityActivatedMessage m = Message.GetSendInstance<MicroGravityActivatedMessage>();

            m.DoSend(from);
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
