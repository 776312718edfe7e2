/*
 * Sends one string from a local gamer as a reliable, in-order system message. SendData and
 * RecieveData write and read only that string, so both ends must keep the same single-field
 * layout.
 */
using DRARAVAN.Net;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.AvatarWarfare.Net
{
  /// <summary>
  /// Sends a broadcast message for all players in AW.
  /// </summary>
  public class BroadcastTextMessage : AWMessage
  {
    public string Message;

    /// <summary>
    /// The constructor is private, so Send gets its instance from Message.GetSendInstance instead
    /// of using new.
    /// </summary>
    private BroadcastTextMessage()
    { }

    public static void Send(LocalNetworkGamer from, string message)
    {
      BroadcastTextMessage msg = DRARAVAN.Net.Message.GetSendInstance<BroadcastTextMessage>();
      msg.Message = message;
      msg.DoSend(from);
    }

    public override MessageTypes MessageType
    {
      get { return MessageTypes.System; }
    }

    protected override SendDataOptions SendDataOptions
    {
      get { return SendDataOptions.ReliableInOrder; }
    }

    protected override void RecieveData(System.IO.BinaryReader reader)
    {
      this.Message = reader.ReadString();
    }

    protected override void SendData(System.IO.BinaryWriter writer)
    {
      writer.Write(this.Message);
    }
  }
}
