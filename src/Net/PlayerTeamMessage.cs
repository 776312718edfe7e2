using System.IO;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Tells the others which team the sender's player is on; the sender's Player takes it.
    /// </summary>
    public class PlayerTeamMessage : AWMessage
    {
        public Team Team;

        private PlayerTeamMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, Team team)
        {
            PlayerTeamMessage message = GetSendInstance<PlayerTeamMessage>();
            message.Team = team;
            message.DoSend(from);
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            Team = (Team)reader.ReadByte();
        }

        protected override void SendData(BinaryWriter writer)
        {
            // The team goes as one byte.
            writer.Write((byte)Team);
        }
    }
}
