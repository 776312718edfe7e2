// Stand-in for XNA 4.0's GamerServices SignedInGamer (console sign-in) and its privileges and defaults, which MonoGame lacks.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The local profile, signed in for PlayerIndex.One by Guide.ShowSignIn (and out by SignOutLocalProfile): not a guest, with online sessions
    /// and communication allowed. Its gamertag comes from the GAMERTAG environment variable (default Player1).
    /// </summary>
    public sealed class SignedInGamer : Gamer
    {
        private readonly PlayerIndex _playerIndex;
        private readonly GamerPrivileges _privileges = new GamerPrivileges();
        private readonly GameDefaults _gameDefaults = new GameDefaults();

        private SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            _playerIndex = playerIndex;
        }

        /// <summary>
        /// Raised when a gamer signs in.
        /// </summary>
        public static event EventHandler<SignedInEventArgs> SignedIn;

        /// <summary>
        /// Raised when a gamer signs out.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        /// <summary>
        /// The controller the gamer signed in on.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        /// <summary>
        /// False: the local profile is a full profile.
        /// </summary>
        public bool IsGuest
        {
            get { return false; }
        }

        /// <summary>
        /// What the profile may do.
        /// </summary>
        public GamerPrivileges Privileges
        {
            get { return _privileges; }
        }

        /// <summary>
        /// The profile's game settings.
        /// </summary>
        public GameDefaults GameDefaults
        {
            get { return _gameDefaults; }
        }

        /// <summary>
        /// The profile's friends: none.
        /// </summary>
        public FriendCollection GetFriends()
        {
            return new FriendCollection(new List<FriendGamer>());
        }

        /// <summary>
        /// Signs the local profile in for PlayerIndex.One, unless it is signed in already, and raises SignedIn.
        /// </summary>
        internal static void SignInLocalProfile()
        {
            SignedInGamer gamer;
            lock (SignedInList)
            {
                if (SignedInList.Count > 0)
                {
                    return;
                }
                string gamertag = Environment.GetEnvironmentVariable("GAMERTAG");
                if (string.IsNullOrEmpty(gamertag))
                {
                    gamertag = "Player1";
                }
                gamer = new SignedInGamer(gamertag, PlayerIndex.One);
                SignedInList.Add(gamer);
            }
            EventHandler<SignedInEventArgs> handler = SignedIn;
            if (handler != null)
            {
                handler(null, new SignedInEventArgs(gamer));
            }
        }

        /// <summary>
        /// Plays the console's sign-out: the local profile, if signed in, leaves SignedInGamers and SignedOut
        /// is raised.
        /// </summary>
        public static void SignOutLocalProfile()
        {
            SignedInGamer gamer;
            lock (SignedInList)
            {
                if (SignedInList.Count == 0)
                {
                    return;
                }
                gamer = SignedInList[0];
                SignedInList.RemoveAt(0);
            }
            EventHandler<SignedOutEventArgs> handler = SignedOut;
            if (handler != null)
            {
                handler(null, new SignedOutEventArgs(gamer));
            }
        }
    }

    /// <summary>
    /// The gamer who signed in.
    /// </summary>
    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>
    /// The gamer who signed out.
    /// </summary>
    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    /// <summary>
    /// Who a privilege is granted for.
    /// </summary>
    public enum GamerPrivilegeSetting
    {
        Blocked = 0,
        Everyone = 1,
    }

    /// <summary>
    /// The local profile's privileges: online sessions and communication with everyone.
    /// </summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public GamerPrivilegeSetting AllowCommunication
        {
            get { return GamerPrivilegeSetting.Everyone; }
        }

        public bool AllowOnlineSessions
        {
            get { return true; }
        }
    }

    /// <summary>
    /// The local profile's game settings: the defaults.
    /// </summary>
    public sealed class GameDefaults
    {
        internal GameDefaults()
        {
        }

        public bool InvertYAxis
        {
            get { return false; }
        }
    }
}
