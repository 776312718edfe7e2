/*
 * Network message reporting a player's points, kills, assists, deaths and rank as a PlayerUpdate
 * message with Echo off, sent reliably and in order. Send copies the five values into an instance
 * from GetSendInstance, and DoSend ships it from the local gamer.
 */
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.Net;
using DRARAVAN.CastleMinerZ;
using DRARAVAN.Drawing.Particles;
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Net
{
    class PlayerPointsMessage : AWMessage
    {
        public int Points;
        public int Kills;
        public int Assists;
        public int Deaths;
        public int Rank;

        public override bool Echo
        {
            get { return false; }
        }

        private PlayerPointsMessage()
        {

        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }


        public static void Send(LocalNetworkGamer from, int points, int kills, int assists, int deaths, int rank)
        {
            PlayerPointsMessage message = GetSendInstance<PlayerPointsMessage>();
            message.Points = points;
            message.Kills = kills;
            message.Assists = assists;
            message.Deaths = deaths;
            message.Rank = rank;
            message.DoSend(from);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Read in the order SendData writes them, each as a 16-bit value widened back to int.
            Points = reader.ReadInt16();
            Kills = reader.ReadInt16();
            Assists = reader.ReadInt16();
            Deaths = reader.ReadInt16();
            Rank = reader.ReadInt16();
        }

        protected override void SendData(BinaryWriter writer)
        {
            // Each int is cut to 16 bits, so only -32768 to 32767 arrive intact; 40000 points
            // would arrive as -25536.
            writer.Write((short)Points);
            writer.Write((short)Kills);
            writer.Write((short)Assists);
            writer.Write((short)Deaths);
            writer.Write((short)Rank);
        }


        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }
    }
}
