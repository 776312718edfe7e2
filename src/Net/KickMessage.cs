/*
 * Network message naming a gamer by its byte Id, sent reliably and in order. Send fills an
 * instance from GetSendInstance and hands both the sender and the kicked gamer to DoSend. The
 * payload is that one byte, written by SendData and read back by RecieveData.
 */
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework;
using DRARAVAN.CastleMinerZ;
using DRARAVAN.Drawing.Particles;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class KickMessage : Message
    {
        public byte PlayerID;

        private KickMessage()
        {
            
        }

        public static void Send(LocalNetworkGamer from, NetworkGamer kickedPlayer)
        {
            KickMessage message = GetSendInstance<KickMessage>();
            message.PlayerID = kickedPlayer.Id;
            message.DoSend(from, kickedPlayer);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            PlayerID = reader.ReadByte();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write(PlayerID);
        }
    }
}
