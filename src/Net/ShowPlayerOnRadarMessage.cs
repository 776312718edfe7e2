/*
 * Tells other players to show one gamer on their radar. The message holds only that gamer's byte
 * ID and is sent reliably. Send fills a reused instance and DoSend transmits it.
 */
using System.Linq;
using System.IO;

using DRARAVAN.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
    class ShowPlayerOnRadarMessage : Message
    {
        public byte GamerID;

        /// <summary>
        /// Private, so instances come only through GetSendInstance.
        /// </summary>
        ShowPlayerOnRadarMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, byte gamerID)
        {
            ShowPlayerOnRadarMessage msg = GetSendInstance<ShowPlayerOnRadarMessage>();
            msg.GamerID = gamerID;
            msg.DoSend(from);
        }

        protected override void  RecieveData(BinaryReader reader)
        {
            // Reads the single byte SendData writes; the two must stay in step.
            GamerID = reader.ReadByte();            
        }

        protected override void  SendData(BinaryWriter writer)
        {
            writer.Write(GamerID);            
        }

        protected override SendDataOptions SendDataOptions
        {
 	        get { return SendDataOptions.Reliable;}
        }
    }
}
