// Stand-in for XNA 4.0's GamerServices GamerProfile, which MonoGame lacks: a profile whose picture is a plain square in the gamertag's colour.
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A gamer's profile.
    /// </summary>
    public sealed class GamerProfile
    {
        private const int PictureSize = 64;

        private readonly int _seed;

        internal GamerProfile(Gamer gamer)
        {
            _seed = gamer.ProfileSeed;
        }

        /// <summary>
        /// The gamer picture: a 64x64 BMP image filled with a colour fixed by the gamertag.
        /// </summary>
        public Stream GetGamerPicture()
        {
            byte blue = (byte)_seed;
            byte green = (byte)(_seed >> 8);
            byte red = (byte)(_seed >> 16);
            int pixelBytes = PictureSize * PictureSize * 3;

            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream, System.Text.Encoding.ASCII, true))
            {
                // BITMAPFILEHEADER
                writer.Write((byte)'B');
                writer.Write((byte)'M');
                writer.Write(54 + pixelBytes);
                writer.Write(0);
                writer.Write(54);
                // BITMAPINFOHEADER: 24 bits per pixel, uncompressed (rows of 192 bytes need no padding)
                writer.Write(40);
                writer.Write(PictureSize);
                writer.Write(PictureSize);
                writer.Write((short)1);
                writer.Write((short)24);
                writer.Write(0);
                writer.Write(pixelBytes);
                writer.Write(2835);
                writer.Write(2835);
                writer.Write(0);
                writer.Write(0);
                for (int i = 0; i < PictureSize * PictureSize; i++)
                {
                    writer.Write(blue);
                    writer.Write(green);
                    writer.Write(red);
                }
            }
            stream.Position = 0;
            return stream;
        }
    }
}
