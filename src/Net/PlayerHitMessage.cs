/*
 * Tells a specific gamer they were hit, carrying the gun that fired, whether it was a headshot and
 * whether the shot was reflected. Send fills these fields and calls DoSend. SendData and the
 * receiving override must keep the same order: the gun ID byte, then the two booleans.
 */
using System.Linq;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.AvatarWarfare.Weapons;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class PlayerHitMessage : Message
    {
        public GunClass GunFiredFrom;
        public bool Headshot;
        public bool ReflectedShot;

        protected override SendDataOptions SendDataOptions
        {
            // Reliable and in order, so every hit arrives and in the sequence it was sent.
            get { return SendDataOptions.Reliable | SendDataOptions.InOrder; }
        }

        private PlayerHitMessage() { }

        static public void Send(LocalNetworkGamer from, NetworkGamer gamer, GunClass gun, bool headshot, bool reflectedShot)
        {
            PlayerHitMessage message = GetSendInstance<PlayerHitMessage>();
            
            message.GunFiredFrom = gun;
            message.Headshot = headshot;
            message.ReflectedShot = reflectedShot;

            message.DoSend(from, gamer);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Only the gun ID crosses the wire, so the receiver rebuilds the gun object by looking
            // the ID up with GetGunType.
            GunFiredFrom = GunClass.GetGunType((GunID)reader.ReadByte());
            Headshot = reader.ReadBoolean();
            ReflectedShot = reader.ReadBoolean();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)GunFiredFrom.ID);
            writer.Write(Headshot);
            writer.Write(ReflectedShot);
        }
    }
}
