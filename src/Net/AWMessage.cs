using DRARAVAN.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Base of the game's messages that AvatarWarfareGame.OnMessage routes by kind: player updates
    /// go to the sender's Player, killstreak messages to the HUD's killstreak manager.
    /// </summary>
    public abstract class AWMessage : Message
    {
        /// <summary>
        /// Where OnMessage hands a received message after its own checks.
        /// </summary>
        public enum MessageTypes
        {
            /// <summary>
            /// Handled by the sending gamer's Player.ProcessMessage.
            /// </summary>
            PlayerUpdate,

            /// <summary>
            /// Handled by the HUD's killstreak manager.
            /// </summary>
            KillstreakMessage,

            /// <summary>
            /// Handled by OnMessage itself (broadcast text and the like).
            /// </summary>
            System
        }

        public abstract MessageTypes MessageType { get; }
    }
}
