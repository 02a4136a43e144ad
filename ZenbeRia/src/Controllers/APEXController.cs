/*
 * Turns lists of part objects into compact JSON, encrypts the text with a caller-supplied key and
 * salt, and either returns the result or writes it to a file the user picks. It also wraps
 * encryption and decryption of single strings. Each public method first copies its key and salt
 * into the class's static fields, and the private helpers read those fields, so the assignment
 * must come before the helper call. AESCrypto.salt is likewise assigned just before every
 * encryption, because the salt travels through that static field rather than as an argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using SydaNo;
using SecurityContracts;

namespace ZenbeRia.Controllers
{
    public class APEXController
    {
        /// <summary>
        /// Key and salt from the most recent public call; the private helpers read these instead of
        /// taking parameters.
        /// </summary>
        private static string key;
        public static byte[] salt;
        /// <summary>
        /// Dialog filter made of label and pattern pairs separated by '|', so FilterIndex 1 picks
        /// the .psca entry and 2 picks all files.
        /// </summary>
        public static string filter = "ZenbeRia Connect File (*.psca)|*.psca|All files (*.*)|*.*";

        public static void SaveOutputFile(List<PS_JSON_BasePart> parts, string sharedKey, byte[] sharedSalt)
        {
            // A null key and an empty key both raise ArgumentNullException; the salt is not
            // checked.
            if (string.IsNullOrEmpty(sharedKey))
            {
                throw new ArgumentNullException(nameof(sharedKey));
            }

            key = sharedKey;
            salt = sharedSalt;
            SavePS_JSON(parts);
        }

        public static string GetOutputString(List<PS_JSON_Part> parts, string sharedKey, byte[] sharedSalt)
        {
            if (string.IsNullOrEmpty(sharedKey))
            {
                throw new ArgumentNullException(nameof(sharedKey));
            }

            key = sharedKey;
            salt = sharedSalt;
            return ExportPS_JSON(parts);
        }

        public static string GetOutputString(List<PS_JSON_BasePart> parts, string sharedKey, byte[] sharedSalt)
        {
            if (string.IsNullOrEmpty(sharedKey))
            {
                throw new ArgumentNullException(nameof(sharedKey));
            }

            key = sharedKey;
            salt = sharedSalt;
            return ExportPS_JSON(parts);
        }

        public static string EncryptString(string plainString, string sharedKey, byte[] sharedSalt)
        {
            key = sharedKey;
            salt = sharedSalt;

            AESCrypto.salt = salt;
            return AESCrypto.EncryptString(plainString, key);
        }

        public static string DecryptString(string hashedString, string sharedKey, byte[] sharedSalt)
        {
            key = sharedKey;
            salt = sharedSalt;

            AESCrypto.salt = salt;
            return AESCrypto.DecryptString(hashedString, key);
        }

        private static void SavePS_JSON(List<PS_JSON_BasePart> Parts)
        {
            SaveFileDialog saveFileDialog1 = new SaveFileDialog();
            string fileName = string.Empty;

            saveFileDialog1.Filter = filter;
            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.RestoreDirectory = true;

            // Cancelling the dialog writes nothing and returns without error.
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                fileName = saveFileDialog1.FileName;

                if (!File.Exists(fileName))
                {
                    File.Create(fileName).Close();
                }

                // NullValueHandling.Ignore drops null properties from the JSON, and
                // Formatting.None keeps the JSON on one line.
                var json = JsonConvert.SerializeObject(Parts, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                AESCrypto.salt = salt;
                var encryptedString = AESCrypto.EncryptString(serializedData: json, strEncryptionKey: key);

                // A StreamWriter opened without append replaces any existing content with the
                // encrypted text.
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    sw.WriteLine(encryptedString);
                }
            }
        }

        private static string ExportPS_JSON(List<PS_JSON_Part> Parts)
        {
            var json = JsonConvert.SerializeObject(Parts, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            AESCrypto.salt = salt;
            return AESCrypto.EncryptString(serializedData: json, strEncryptionKey: key);
        }

        private static string ExportPS_JSON(List<PS_JSON_BasePart> Parts)
        {
            var json = JsonConvert.SerializeObject(Parts, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            AESCrypto.salt = salt;
            return AESCrypto.EncryptString(serializedData: json, strEncryptionKey: key);
        }
    }
}
