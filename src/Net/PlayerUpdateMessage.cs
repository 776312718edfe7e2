using System.IO;
using DRARAVAN.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// What a remote copy needs to follow the local player each network frame: where it is, where
    /// it faces and looks, how it moves, and the stick and button state its animation reads.
    /// </summary>
    public class PlayerUpdateMessage : AWMessage
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public float TorsoPitchDegrees;
        public Vector3 Velocity;
        public Vector2 Movement;
        public bool Shouldering;
        public bool Sprint;
        public bool Dead;

        private PlayerUpdateMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, Player player, AWControllerMapping controller)
        {
            PlayerUpdateMessage message = GetSendInstance<PlayerUpdateMessage>();
            message.Position = player.LocalPosition;
            message.Rotation = player.LocalRotation;
            message.TorsoPitchDegrees = player.TorsoPitch.Degrees;
            message.Velocity = player.PlayerPhysics.WorldVelocity;
            // A dead player's input is not applied locally (Player.ProcessInput), so none is sent.
            message.Movement = player.Dead ? Vector2.Zero : controller.Movement;
            message.Shouldering = player.Shouldering;
            message.Sprint = player.Sprint;
            message.Dead = player.Dead;
            message.DoSend(from);
        }

        /// <summary>
        /// Puts the sender's state on its remote copy and runs its animation with the sender's
        /// input, as Player.ProcessInput does for the local player. The velocity is set last, so
        /// the copy keeps moving as the sender did until the next update.
        /// </summary>
        public void Apply(Player player)
        {
            player.LocalPosition = Position;
            player.LocalRotation = Rotation;
            player.Dead = Dead;
            player.Shouldering = Shouldering;
            player.Sprint = Sprint;
            player.UpdateAnimation(Movement.Y, Movement.X, Angle.FromDegrees(TorsoPitchDegrees), player._playerMode);
            player.PlayerPhysics.WorldVelocity = Velocity;
        }

        /// <summary>
        /// Not echoed: the sender already holds its own state.
        /// </summary>
        public override bool Echo
        {
            get { return false; }
        }

        public override MessageTypes MessageType
        {
            get { return MessageTypes.PlayerUpdate; }
        }

        protected override SendDataOptions SendDataOptions
        {
            // Sent every network frame, so a lost one is replaced by the next; in order so a late
            // one cannot move the player back.
            get { return SendDataOptions.InOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // Same order and widths as SendData.
            Position = reader.ReadVector3();
            Rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            TorsoPitchDegrees = reader.ReadSingle();
            Velocity = reader.ReadVector3();
            Movement = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            byte flags = reader.ReadByte();
            Shouldering = (flags & 1) != 0;
            Sprint = (flags & (1 << 1)) != 0;
            Dead = (flags & (1 << 2)) != 0;
        }

        protected override void SendData(BinaryWriter writer)
        {
            writer.Write(Position);
            writer.Write(Rotation.X);
            writer.Write(Rotation.Y);
            writer.Write(Rotation.Z);
            writer.Write(Rotation.W);
            writer.Write(TorsoPitchDegrees);
            writer.Write(Velocity);
            writer.Write(Movement.X);
            writer.Write(Movement.Y);
            // The three flags share one byte: bit 0 shouldering, bit 1 sprint, bit 2 dead.
            byte flags = 0;
            if (Shouldering)
            {
                flags |= 1;
            }
            if (Sprint)
            {
                flags |= 1 << 1;
            }
            if (Dead)
            {
                flags |= 1 << 2;
            }
            writer.Write(flags);
        }
    }
}
