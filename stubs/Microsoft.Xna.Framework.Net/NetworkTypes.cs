// Stand-in for XNA 4.0's Net enums and event arguments (NetworkSessionType, SendDataOptions, NetworkSessionEndReason, GamerJoined/GamerLeft/SessionEnded/InviteAccepted args), which MonoGame lacks.
using System;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The kind of session: found only by a search of the same kind.
    /// </summary>
    public enum NetworkSessionType
    {
        SystemLink = 1,
        PlayerMatch = 2,
    }

    /// <summary>
    /// How a packet is sent. The in-process stand-in delivers every packet, in order.
    /// </summary>
    [Flags]
    public enum SendDataOptions
    {
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = Reliable | InOrder,
    }

    /// <summary>
    /// Why a session ended.
    /// </summary>
    public enum NetworkSessionEndReason
    {
        HostEndedSession = 1,
    }

    /// <summary>
    /// The gamer who joined a session.
    /// </summary>
    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    /// <summary>
    /// The gamer who left a session.
    /// </summary>
    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    /// <summary>
    /// Why a session ended.
    /// </summary>
    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            EndReason = endReason;
        }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    /// <summary>
    /// The gamer who accepted an invitation, and whether it is to the game the gamer is in already.
    /// </summary>
    public class InviteAcceptedEventArgs : EventArgs
    {
        public InviteAcceptedEventArgs(SignedInGamer gamer, bool isCurrentSession)
        {
            Gamer = gamer;
            IsCurrentSession = isCurrentSession;
        }

        public SignedInGamer Gamer { get; private set; }

        public bool IsCurrentSession { get; private set; }
    }
}
