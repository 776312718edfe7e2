using System.IO;
using DRARAVAN.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// A rocket fired from the sender's first-person camera. Every machine, the shooter's own
    /// through the echo, creates the rocket from it.
    /// </summary>
    public class FireRocketMessage : AWMessage
    {
        public Vector3 Position;
        public Vector3 Direction;

        private FireRocketMessage()
        {
        }

        /// <summary>
        /// The rocket starts half a unit ahead of the camera and flies along the camera's forward
        /// direction.
        /// </summary>
        public static void Send(LocalNetworkGamer from, Matrix cameraLocalToWorld)
        {
            FireRocketMessage message = GetSendInstance<FireRocketMessage>();
            message.Direction = Vector3.Normalize(cameraLocalToWorld.Forward);
            message.Position = cameraLocalToWorld.Translation + message.Direction * 0.5f;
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
            Position = reader.ReadVector3();
            Direction = reader.ReadVector3();
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write(Position);
            writer.Write(Direction);
        }
    }
}
