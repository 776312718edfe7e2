/*
 * Carries a local gamer's gun choice over the network. Send fills an instance taken from
 * GetSendInstance and sends it reliably. The payload is one byte, written by SendData and read
 * back by RecieveData in the same form.
 */
using System.Linq;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.IO;
using DRARAVAN.AvatarWarfare.Weapons;

namespace DRARAVAN.AvatarWarfare.Net
{
    class ChangeGunMessage : AWMessage
    {
        public GunID gunID;

        /// <summary>
        /// Because this constructor is private, code outside the class creates these messages
        /// through Send.
        /// </summary>
        private ChangeGunMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, GunID gun)
        {
            ChangeGunMessage msg = DRARAVAN.Net.Message.GetSendInstance<ChangeGunMessage>();
            msg.gunID = gun;
            msg.DoSend(from);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // The value goes over the wire as a byte, so only GunID values from 0 to 255 survive
            // the round trip.
            gunID = (GunID)reader.ReadByte();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)gunID);
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }
    }
}
