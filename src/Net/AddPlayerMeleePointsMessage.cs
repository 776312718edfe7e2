/*
 * A reliable network message with no payload, sent from a local gamer to one chosen gamer; its
 * arrival is the whole signal, so both data methods are empty. Instances come from
 * Message.GetSendInstance, not the private constructor.
 */
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework;
using DRARAVAN.AvatarWarfare.Weapons;

namespace DRARAVAN.AvatarWarfare.Net
{
    class AddPlayerMeleePointsMessage : Message
    {
        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        private AddPlayerMeleePointsMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, NetworkGamer gamer)
        {
            AddPlayerMeleePointsMessage m = Message.GetSendInstance<AddPlayerMeleePointsMessage>();

            m.DoSend(from, gamer);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            
        }

        protected override void SendData(BinaryWriter writer)
        {
            
        }
    }
}
