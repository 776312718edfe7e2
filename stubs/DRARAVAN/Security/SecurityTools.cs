// Stand-in for the absent DRARAVAN engine's SecurityTools: AES-256 decryption of data the game receives encrypted.
using System;
using System.Security.Cryptography;

namespace DRARAVAN.Security
{
    /// <summary>
    /// Decryption of protected data.
    /// </summary>
    public static class SecurityTools
    {
        /// <summary>
        /// Decrypts data made with AES-256 in CBC mode with PKCS7 padding: the 16-byte IV, then the
        /// ciphertext. key is the 32-byte AES key.
        /// </summary>
        public static byte[] DecryptData(byte[] key, byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), new ReadOnlySpan<byte>(data, 0, 16), PaddingMode.PKCS7);
            }
        }
    }
}
