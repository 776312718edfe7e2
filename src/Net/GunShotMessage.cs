/*
 * Network message carrying a shot's target point and bounce count, sent reliably and tagged as a
 * PlayerUpdate. Send fills an instance obtained from GetSendInstance and transmits it from the
 * given local gamer.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.IO;

namespace DRARAVAN.AvatarWarfare.Net
{
    class GunShotMessage : AWMessage
    {
        public Vector3 ShootingAt;
        public int Bounces;

        private GunShotMessage() { }

        public static void Send(LocalNetworkGamer from, Vector3 shootingAt, int bounces)
        {
            GunShotMessage message = DRARAVAN.Net.Message.GetSendInstance<GunShotMessage>();
            message.ShootingAt = shootingAt;
            message.Bounces = bounces;
            message.DoSend(from);
        }

        public override AWMessage.MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        /// <summary>
        /// Reads must follow the write order in SendData: the Vector3 first, then one byte.
        /// </summary>
        protected override void RecieveData(BinaryReader reader)
        {
            ShootingAt = reader.ReadVector3();
            Bounces = reader.ReadByte();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write(ShootingAt);
            // Bounces travels as one byte, so only 0 to 255 survive the round trip; 300 would
            // arrive as 44.
            writer.Write((byte)Bounces);
        }
    }
}
