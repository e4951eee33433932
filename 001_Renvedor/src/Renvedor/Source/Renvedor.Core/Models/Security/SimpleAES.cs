/*
 * Encrypts strings with AES in CBC mode and returns Base64, and reverses that; the key and IV are
 * derived once per process by hashing a fixed string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Renvedor.Core.Core.Models.Security
{
    /// <summary>
    /// AES encryption of the values kept on the device (stored account passwords)
    /// </summary>
    public class SimpleAES
    {
        #region Fields

        /// <summary>
        /// SHA-256 yields 32 bytes, an AES-256 key; MD5 yields the 16 bytes an IV of one AES block
        /// needs.
        /// </summary>
        private static readonly byte[] _bKey = SHA256.HashData(Encoding.UTF8.GetBytes("Renvedor.Mobile.Models.VkrAccount"));
        private static readonly byte[] _bVector = MD5.HashData(Encoding.UTF8.GetBytes("Renvedor.Mobile.Models.VkrAccount"));

        #endregion

        #region Public Methods

        public string EncryptToString(string sTextValue)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _bKey;
                // Null encrypts as an empty string; with the default PKCS7 padding that becomes
                // one 16-byte block, 24 Base64 characters.
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(sTextValue ?? string.Empty), _bVector));
            }
        }

        public string DecryptString(string sEncryptedString)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = _bKey;
                // Input that is not valid Base64 throws FormatException.
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(sEncryptedString ?? string.Empty), _bVector));
            }
        }

        #endregion
    }
}
