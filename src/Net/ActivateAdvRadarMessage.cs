/*
 * Network message with an empty payload whose arrival alone signals the event; it is sent reliably
 * under the KillstreakMessage type.
 */
using System.Linq;
using System.IO;

namespace DRARAVAN.AvatarWarfare.Net
{
    class ActivateAdvRadarMessage : AWMessage
    {
        public override AWMessage.MessageTypes MessageType
        {
            get { return MessageTypes.KillstreakMessage; }
        }

        /// <summary>
        /// Private, so instances come only from GetSendInstance inside Send.
        /// </summary>
        private ActivateAdvRadarMessage()
        { }

        public static void Send(Microsoft.Xna.Framework.Net.LocalNetworkGamer from)
        {
            ActivateAdvRadarMessage message = DRARAVAN.Net.Message.GetSendInstance<ActivateAdvRadarMessage>();
            message.DoSend(from);
        }

        /// <summary>
        /// Nothing is read, matching the empty SendData below; both sides must stay empty together.
        /// </summary>
        protected override void RecieveData(BinaryReader reader)
        {
        }

        protected override void SendData(BinaryWriter writer)
        {
        }

        protected override Microsoft.Xna.Framework.Net.SendDataOptions SendDataOptions
        {
            get { return Microsoft.Xna.Framework.Net.SendDataOptions.Reliable; }
        }
    }
}
