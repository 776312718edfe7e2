/*
 * A reliable message to one gamer carrying the gun a shot came from and whether it was a headshot.
 * Send fills an instance from GetSendInstance. SendData writes the gun ID as one byte and then the
 * flag, and RecieveData reads them in that same order, mapping the ID back through
 * GunClass.GetGunType.
 */
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework;
using DRARAVAN.AvatarWarfare.Weapons;

namespace DRARAVAN.AvatarWarfare.Net
{
    class AddPlayerShotPointsMessage : Message
    {
        public bool Headshot;
        public GunClass GunFiredFrom;

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        private AddPlayerShotPointsMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, NetworkGamer gamer, GunClass gun, bool headshot)
        {
            AddPlayerShotPointsMessage m = Message.GetSendInstance<AddPlayerShotPointsMessage>();
            m.GunFiredFrom = gun;
            m.Headshot = headshot;

            m.DoSend(from, gamer);
        }

        protected override void RecieveData(BinaryReader reader)
        {
            GunFiredFrom = GunClass.GetGunType((GunID)reader.ReadByte());
            Headshot = reader.ReadBoolean();
        }

        protected override void SendData(BinaryWriter writer)
        {
            // The byte cast means gun IDs must lie in 0 to 255 to survive the round trip.
            writer.Write((byte)GunFiredFrom.ID);
            writer.Write(Headshot);
        }
    }
}
