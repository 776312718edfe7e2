/*
 * A reliable message carrying AuthorData. One Send overload targets a single gamer and the other
 * calls DoSend with only the sender. Serialization is delegated entirely to AuthorData's Read and
 * Write, so the wire format is whatever they define.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using DRARAVAN.Net;
using System.IO;

namespace DRARAVAN.AvatarWarfare.Net
{
    public class BanListMessage : Message
    {
        public AuthorData AuthorData;

        private BanListMessage()
        {
        }

        public static void Send(LocalNetworkGamer from, NetworkGamer to, AuthorData authorData)
        {
            BanListMessage blm = Message.GetSendInstance<BanListMessage>();

            blm.AuthorData = authorData;

            blm.DoSend(from, to);
        }

        public static void Send(LocalNetworkGamer from, AuthorData authorData)
        {
            BanListMessage blm = Message.GetSendInstance<BanListMessage>();

            blm.AuthorData = authorData;

            blm.DoSend(from);
        }

        protected override SendDataOptions SendDataOptions
        {
            get { return SendDataOptions.Reliable; }
        }


        /// <summary>
        /// Any exception while reading leaves AuthorData null, so handlers of this message must
        /// check it before use.
        /// </summary>
        protected override void RecieveData(BinaryReader reader)
        {
            try
            {
                this.AuthorData = new AuthorData();
                this.AuthorData.Read(reader);
            }
            catch
            {
                this.AuthorData = null;
            }
        }

        /// <summary>
        /// Exceptions from Write, including a null AuthorData, are swallowed and never reach the
        /// caller of Send.
        /// </summary>
        protected override void SendData(BinaryWriter writer)
        {
            try
            {
                this.AuthorData.Write(writer);
            }
            catch
            {
            }
        }
    }
}
