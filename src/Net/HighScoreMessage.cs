using System.IO;
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    /// <summary>
    /// Carries the sender's whole high score list, in the same layout as the saved one, so the
    /// receivers can merge it into theirs.
    /// </summary>
    public class HighScoreMessage : Message
    {
        public AWHighScoresManager HighScores;

        private HighScoreMessage()
        {
        }

        /// <summary>
        /// Sends the list to everyone in the session.
        /// </summary>
        public static void Send(LocalNetworkGamer from, AWHighScoresManager highScores)
        {
            HighScoreMessage message = GetSendInstance<HighScoreMessage>();
            message.HighScores = highScores;
            message.DoSend(from);
        }

        /// <summary>
        /// Sends the list to one gamer (a newcomer).
        /// </summary>
        public static void Send(LocalNetworkGamer from, NetworkGamer to, AWHighScoresManager highScores)
        {
            HighScoreMessage message = GetSendInstance<HighScoreMessage>();
            message.HighScores = highScores;
            message.DoSend(from, to);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            HighScores = new AWHighScoresManager();
            HighScores.Load(reader);
        }

        protected override void SendData(BinaryWriter writer)
        {
            HighScores.Save(writer);
        }
    }
}
