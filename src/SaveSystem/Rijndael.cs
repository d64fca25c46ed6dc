using System;
using System.Security.Cryptography;
using System.Text;

namespace DraneVio.SaveSystem
{
    /// <summary>
    /// Rijndael with a 128-bit block (AES), CBC, keyed by the 32-character key string; the IV is stored in
    /// front of the data.
    /// </summary>
    public class Rijndael
    {
        private const int IvLength = 16;

        public byte[] Encrypt(string text, string key)
        {
            using Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            byte[] data = new byte[IvLength + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, IvLength);
            return data;
        }

        /// <summary>
        /// Data that doesn't decrypt with the key gives an empty text, which JsonConvert reads as null.
        /// </summary>
        public string Decrypt(byte[] data, string key)
        {
            using Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            try
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(IvLength), data.AsSpan(0, IvLength)));
            }
            catch (Exception e) when (e is CryptographicException || e is ArgumentOutOfRangeException)
            {
                return "";
            }
        }
    }
}
