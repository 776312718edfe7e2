/*
 * Shares the local player's perk. Send copies Player.Perk into the message and calls DoSend with
 * only the sender, not with a target gamer as the hit messages do. The perk travels as one byte,
 * reliable and in order, and the message reports itself as the PlayerUpdate type.
 */
using System.Linq;
using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    class PlayerPerksMessage : AWMessage
    {
        public Perks Perk;

        private PlayerPerksMessage() { }

        static public void Send(LocalNetworkGamer from, Player player)
        {
            PlayerPerksMessage message = GetSendInstance<PlayerPerksMessage>();

            message.Perk = player.Perk;
            
            message.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable | SendDataOptions.InOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            Perk = (Perks)reader.ReadByte();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)Perk);
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }
    }
}
