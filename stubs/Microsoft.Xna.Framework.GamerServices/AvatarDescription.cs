// Stand-in for XNA 4.0's GamerServices AvatarDescription, which MonoGame lacks: the bytes that describe an avatar.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// An avatar's description: a block of bytes, kept as given.
    /// </summary>
    public sealed class AvatarDescription
    {
        private const int DescriptionSize = 1021;

        private readonly byte[] _description;

        /// <summary>
        /// A description from the bytes of another one (Description).
        /// </summary>
        public AvatarDescription(byte[] data)
        {
            _description = (byte[])data.Clone();
        }

        /// <summary>
        /// A copy of the description's bytes.
        /// </summary>
        public byte[] Description
        {
            get { return (byte[])_description.Clone(); }
        }

        /// <summary>
        /// A description of random bytes.
        /// </summary>
        public static AvatarDescription CreateRandom()
        {
            byte[] data = new byte[DescriptionSize];
            Random.Shared.NextBytes(data);
            return new AvatarDescription(data);
        }

        /// <summary>
        /// Starts loading the avatar of a gamer's profile (bytes fixed by the gamertag).
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            return StandInAsyncResult.Start(() =>
            {
                byte[] data = new byte[DescriptionSize];
                new Random(gamer.ProfileSeed).NextBytes(data);
                return new AvatarDescription(data);
            }, callback, state);
        }

        /// <summary>
        /// Waits for and returns the avatar started by BeginGetFromGamer.
        /// </summary>
        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return StandInAsyncResult.End<AvatarDescription>(result);
        }
    }
}
