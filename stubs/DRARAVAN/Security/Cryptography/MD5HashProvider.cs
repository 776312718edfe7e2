// Stand-in for the absent DRARAVAN engine's MD5HashProvider and Hash: MD5 digests of byte arrays.
using System.Security.Cryptography;

namespace DRARAVAN.Security.Cryptography
{
    /// <summary>
    /// A computed digest.
    /// </summary>
    public class Hash
    {
        private readonly byte[] _data;

        internal Hash(byte[] data)
        {
            _data = data;
        }

        /// <summary>Gets the digest's bytes.</summary>
        public byte[] Data
        {
            get { return _data; }
        }
    }

    /// <summary>
    /// Computes MD5 digests.
    /// </summary>
    public class MD5HashProvider
    {
        /// <summary>Returns the MD5 digest (16 bytes) of data.</summary>
        public Hash Compute(byte[] data)
        {
            return new Hash(MD5.HashData(data));
        }
    }
}
