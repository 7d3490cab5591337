/*
 * Hashes text with MD5 over its UTF-8 bytes and writes each of the 16 bytes as two lower-case hex
 * digits, giving a 32-character string.
 */
using System.Security.Cryptography;
using System.Text;

namespace QualaRix.Common
{
    /// <summary>
    /// MD5 of a text's UTF-8 bytes as 32 lower-case hex digits.
    /// </summary>
    public class EncryptMD5String
    {
        public static string HashString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Null is hashed as the empty string, so the two give the same result.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
