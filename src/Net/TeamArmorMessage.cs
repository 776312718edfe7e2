/*
 * Sends a message with no payload, so its type alone is the content. Send takes an instance from
 * GetSendInstance and sends it reliably from the given local gamer. The receiver reads nothing
 * back.
 */
using System.Linq;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using DRARAVAN.AvatarWarfare.Weapons;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class TeamArmorMessage : AWMessage
    {
        public override MessageTypes MessageType
        {
            // The message is classed under the KillstreakMessage type.
            get { return MessageTypes.KillstreakMessage; }
        }

        private TeamArmorMessage()
        {
        }

        public static void Send(LocalNetworkGamer from)
        {
            TeamArmorMessage msg = DRARAVAN.Net.Message.GetSendInstance<TeamArmorMessage>();
            msg.DoSend(from);
        }

        /// <summary>
        /// Both the read and the write are empty, so sender and receiver agree on a zero-byte body.
        /// </summary>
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
