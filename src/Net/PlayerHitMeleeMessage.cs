using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Sent by a melee attacker to the one gamer it hit; carries no payload. The receiver works
    /// out the damage from where the attacker stands (a hit from behind does more).
    /// </summary>
    public class PlayerHitMeleeMessage : Message
    {
        private PlayerHitMeleeMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, NetworkGamer hitGamer)
        {
            PlayerHitMeleeMessage message = GetSendInstance<PlayerHitMeleeMessage>();
            message.DoSend(from, hitGamer);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
        }

        protected override void SendData(BinaryWriter writer)
        {
        }
    }
}
