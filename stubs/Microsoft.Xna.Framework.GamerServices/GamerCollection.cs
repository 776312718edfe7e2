// Stand-in for XNA 4.0's GamerServices gamer collections (GamerCollection<T>, SignedInGamerCollection, FriendCollection), which MonoGame lacks.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A read-only, live view of a list of gamers.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    /// <summary>
    /// The gamers signed in on this machine.
    /// </summary>
    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>
        /// The gamer signed in on the given controller, or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                lock (Gamer.SignedInList)
                {
                    foreach (SignedInGamer gamer in Gamer.SignedInList)
                    {
                        if (gamer.PlayerIndex == index)
                        {
                            return gamer;
                        }
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// A gamer's friends list. The stand-in profile has no friends, so it is always empty.
    /// </summary>
    public sealed class FriendCollection : GamerCollection<FriendGamer>
    {
        internal FriendCollection(IList<FriendGamer> friends)
            : base(friends)
        {
        }
    }

    /// <summary>
    /// A gamer on a friends list (never made: the stand-in profile has no friends).
    /// </summary>
    public sealed class FriendGamer : Gamer
    {
        private FriendGamer(string gamertag)
            : base(gamertag)
        {
        }
    }
}
