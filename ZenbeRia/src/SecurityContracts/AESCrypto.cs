/*
 * Encrypts and decrypts text with AES, rebuilding the key and IV from the key text and the shared
 * salt on every call, so the same key text and salt always reproduce them and decryption needs
 * nothing stored beyond the Base64 text.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SecurityContracts
{
    /// <summary>
    /// AES as the .psca output and the stored cloud password use it: key and IV derived from the
    /// key text and the salt, the cipher text written as Base64.
    /// </summary>
    public static class AESCrypto
    {
        /// <summary>
        /// Must be set before any call: Rfc2898DeriveBytes rejects a null salt and one under eight
        /// bytes.
        /// </summary>
        public static byte[] salt;

        public static string EncryptString(string serializedData, string strEncryptionKey)
        {
            using (Aes aes = CreateAes(strEncryptionKey))
            using (MemoryStream output = new MemoryStream())
            {
                // The CryptoStream is closed before ToArray, since closing writes the final padded
                // block; reading the output earlier would leave it out.
                using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(serializedData);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string DecryptString(string hashedString, string key)
        {
            // Text that is not valid Base64 fails with a FormatException before any decryption.
            using (Aes aes = CreateAes(key))
            using (MemoryStream input = new MemoryStream(Convert.FromBase64String(hashedString)))
            using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
            using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, salt))
            {
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
            }
            return aes;
        }
    }
}
