using System.IO;
using DRARAVAN.AvatarWarfare.UI;
using DRARAVAN.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// One shotgun blast: the point each pellet flies at and how often the pellets may bounce.
    /// Every machine, the shooter's own through the echo, fires the pellets from the shooter's
    /// gun towards these points.
    /// </summary>
    public class ShotgunShotMessage : AWMessage
    {
        /// <summary>
        /// Pellets in one blast (Player fires the first five targets).
        /// </summary>
        private const int PelletCount = 5;

        public Vector3[] ShootingAt;
        public int Bounces;

        private ShotgunShotMessage()
        {
        }

        /// <summary>
        /// Each pellet gets its own aim point from the local player's aim, deviated by a random
        /// angle up to the inaccuracy.
        /// </summary>
        public static void Send(LocalNetworkGamer from, Angle inaccuracy, int bounces)
        {
            ShotgunShotMessage message = GetSendInstance<ShotgunShotMessage>();
            message.ShootingAt = new Vector3[PelletCount];
            for (int i = 0; i < PelletCount; i++)
            {
                message.ShootingAt[i] = InGameHUD.Instance.GetShootingTarget(inaccuracy);
            }
            message.Bounces = bounces;
            message.DoSend(from);
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Same order and widths as SendData: the bounce byte, then the points.
            Bounces = reader.ReadByte();
            ShootingAt = new Vector3[PelletCount];
            for (int i = 0; i < PelletCount; i++)
            {
                ShootingAt[i] = reader.ReadVector3();
            }
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write((byte)Bounces);
            for (int i = 0; i < PelletCount; i++)
            {
                writer.Write(ShootingAt[i]);
            }
        }
    }
}
