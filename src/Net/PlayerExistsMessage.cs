using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Announces a gamer's player with its avatar description. Everyone who has no Player for the
    /// sender creates one; the sender's own echo creates the local player. RequestResponse asks
    /// the players already in the game to announce themselves back.
    /// </summary>
    public class PlayerExistsMessage : Message
    {
        public byte[] AvatarDescriptionData;
        public bool RequestResponse;

        private PlayerExistsMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, AvatarDescription description, bool requestResponse)
        {
            PlayerExistsMessage message = GetSendInstance<PlayerExistsMessage>();
            message.AvatarDescriptionData = description.Description;
            message.RequestResponse = requestResponse;
            message.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            // Reliable and in order: a player must exist before any of its later messages arrive.
            get { return SendDataOptions.ReliableInOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Same order as SendData: the flag, then the length-prefixed description bytes.
            RequestResponse = reader.ReadBoolean();
            int length = reader.ReadInt16();
            AvatarDescriptionData = reader.ReadBytes(length);
        }

        protected override void SendData(BinaryWriter writer)
        {
            // The length goes as 16 bits; an avatar description is about a kilobyte.
            writer.Write(RequestResponse);
            writer.Write((short)AvatarDescriptionData.Length);
            writer.Write(AvatarDescriptionData);
        }
    }
}
