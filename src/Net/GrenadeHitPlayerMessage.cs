/*
 * Carries a grenade hit to one chosen gamer. Send fills the message with the grenade type and
 * passes the sender and target to DoSend. The type travels as a single byte that the receiving
 * side casts back. Delivery is reliable, but unlike the hit message it asks for no ordering.
 */
using System.Linq;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;
using System.IO;
using Microsoft.Xna.Framework;

namespace DRARAVAN.AvatarWarfare.Net
{
    class GrenadeHitPlayerMessage : Message
    {
        public Weapons.Grenades.GrenadeTypes GrenadeType;

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        private GrenadeHitPlayerMessage() { }

       static public void Send(LocalNetworkGamer from, NetworkGamer gamer, DRARAVAN.AvatarWarfare.Weapons.Grenades.GrenadeTypes grenadeType)
        {
            var message = GetSendInstance<GrenadeHitPlayerMessage>();
            message.GrenadeType = grenadeType;

            message.DoSend(from, gamer);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            GrenadeType = (DRARAVAN.AvatarWarfare.Weapons.Grenades.GrenadeTypes)reader.ReadByte();
        }

        protected override void SendData(BinaryWriter writer)
        {
            // The byte cast keeps only the low eight bits, so grenade type values must lie in 0 to
            // 255 to arrive intact.
            writer.Write((byte)GrenadeType);
        }
    }
}
