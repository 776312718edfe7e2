/*
 * Sends a player's AWPlayerStats over the network session, reliably and in order. Send places the
 * caller's stats object on a send instance, and SendData serializes it with Save. The receiving
 * side builds a fresh AWPlayerStats and fills it with Load.
 */
using Microsoft.Xna.Framework.Net;
using System.IO;
using DRARAVAN.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    class PlayerStatsMessage : Message
    {
        public AWPlayerStats PlayerStats = new AWPlayerStats();

        /// <summary>
        /// The constructor is private, so code outside this class cannot create the message with
        /// new.
        /// </summary>
        private PlayerStatsMessage()
        { 
        }

        public static void Send(LocalNetworkGamer from, AWPlayerStats playerStats)
        {
            PlayerStatsMessage mess = GetSendInstance<PlayerStatsMessage>();
            mess.PlayerStats = playerStats;
            mess.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.ReliableInOrder; }
        }

        protected override void RecieveData(BinaryReader reader)
        {
            // A new object is created on each receive, so stats handed out from an earlier receive
            // are not overwritten by this one.
            PlayerStats = new AWPlayerStats();
            PlayerStats.Load(reader);
        }

        protected override void SendData(BinaryWriter writer)
        {
            this.PlayerStats.Save(writer);
        }

    }
}
