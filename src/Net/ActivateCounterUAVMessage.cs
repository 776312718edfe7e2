/*
 * Sends a counter-UAV activation as a reliable network message with no payload. Send takes an
 * instance from DRARAVAN.Net.Message.GetSendInstance and hands the local sending gamer to DoSend,
 * while SendData and RecieveData write and read nothing.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace DRARAVAN.AvatarWarfare.Net
{
    internal class ActivateCounterUAVMessage : AWMessage
    {
        public override AWMessage.MessageTypes MessageType
        {
            get { return MessageTypes.KillstreakMessage; }
        }

        /// <summary>
        /// Private, so code outside this class gets an instance only through the GetSendInstance
        /// call in Send.
        /// </summary>
        ActivateCounterUAVMessage()
        {

        }

        public static void Send(LocalNetworkGamer from)
        {
            ActivateCounterUAVMessage msg = DRARAVAN.Net.Message.GetSendInstance<ActivateCounterUAVMessage>();
            msg.DoSend(from);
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
