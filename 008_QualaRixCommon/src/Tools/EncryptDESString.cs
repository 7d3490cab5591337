/*
 * Both directions build the same DES object from the key, write through a CryptoStream into a
 * memory stream and read that buffer only after the CryptoStream is disposed. Encryption goes
 * UTF-8 → cipher → Base64; decryption runs the reverse.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// DES (CBC, PKCS7) of a text with an eight-character key, which is also the IV; the cipher
    /// text is Base64.
    /// </summary>
    public class EncryptDESString
    {
        public static string EncryptDES(string text, string key)
        {
            using (DES des = CreateDES(key))
            using (MemoryStream ms = new MemoryStream())
            {
                // Disposing the CryptoStream writes the final padded block, so the buffer is read
                // only after this inner using ends.
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    cs.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static string DecryptDES(string text, string key)
        {
            using (DES des = CreateDES(key))
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    // Text that is not Base64 throws FormatException; a wrong key usually fails
                    // with a CryptographicException on the padding when the stream closes.
                    byte[] data = Convert.FromBase64String(text);
                    cs.Write(data, 0, data.Length);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        private static DES CreateDES(string key)
        {
            // The key is padded with spaces or cut to eight characters, e.g. "abc" becomes "abc"
            // plus five spaces. A non-ASCII character gives more than eight UTF-8 bytes, and DES
            // then rejects the key.
            byte[] keyBytes = Encoding.UTF8.GetBytes(key.PadRight(8).Substring(0, 8));
            DES des = DES.Create();
            des.Key = keyBytes;
            des.IV = keyBytes;
            return des;
        }
    }
}
