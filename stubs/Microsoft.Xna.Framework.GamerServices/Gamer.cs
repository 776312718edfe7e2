// Stand-in for XNA 4.0's GamerServices Gamer (base of signed-in and network gamers), which MonoGame lacks.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer: a gamertag, an application tag and an asynchronously loaded profile.
    /// </summary>
    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> SignedInList = new List<SignedInGamer>();
        private static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection(SignedInList);

        private readonly string _gamertag;

        internal Gamer(string gamertag)
        {
            _gamertag = gamertag;
        }

        /// <summary>
        /// The gamers signed in on this machine (the stand-in signs in one, through Guide.ShowSignIn).
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }

        /// <summary>
        /// The gamer's name.
        /// </summary>
        public string Gamertag
        {
            get { return _gamertag; }
        }

        /// <summary>
        /// Any object the application attaches to this gamer.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// True once the gamer is gone (a network gamer that left, or whose session was disposed).
        /// </summary>
        public bool IsDisposed { get; internal set; }

        /// <summary>
        /// A number fixed by the gamertag, from which the profile's picture and avatar are made.
        /// </summary>
        internal int ProfileSeed
        {
            get
            {
                // FNV-1a: the same gamertag gives the same number in every process.
                uint hash = 2166136261;
                foreach (char c in _gamertag)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        /// <summary>
        /// Starts loading the gamer's profile.
        /// </summary>
        public IAsyncResult BeginGetProfile(AsyncCallback callback, object asyncState)
        {
            return StandInAsyncResult.Start(() => new GamerProfile(this), callback, asyncState);
        }

        /// <summary>
        /// Waits for and returns the profile started by BeginGetProfile.
        /// </summary>
        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return StandInAsyncResult.End<GamerProfile>(result);
        }

        public override string ToString()
        {
            return _gamertag;
        }
    }
}
