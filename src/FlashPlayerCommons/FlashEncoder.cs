/*
 * Turns strings into Base64 text: an HMAC-SHA512 of data under a key, and Triple DES encryption
 * and decryption whose key and IV both come from a SHA-256 of a GUID string. EncryptDES3 and
 * DecryptDES3 undo each other when given the same guid, and both go through TransformDES3.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FlashPlayerCommons
{
    public static class FlashEncoder
    {
        public static string ComputeHMACSHA512(string key, string data)
        {
            using (HMACSHA512 hmac = new HMACSHA512(Encoding.UTF8.GetBytes(key)))
            {
                // Key and data are both UTF-8 encoded first, and the 64-byte digest becomes 88
                // Base64 characters.
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        public static string EncryptDES3(string guid, string text)
        {
            return Convert.ToBase64String(TransformDES3(guid, true, Encoding.UTF8.GetBytes(text)));
        }

        public static string DecryptDES3(string guid, string encoded)
        {
            return Encoding.UTF8.GetString(TransformDES3(guid, false, Convert.FromBase64String(encoded)));
        }

        // The key is the first 24 bytes of the SHA-256 of the product GUID, the IV the last 8.
        private static byte[] TransformDES3(string guid, bool encrypt, byte[] data)
        {
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(guid));
            }
            byte[] key = new byte[24];
            byte[] iv = new byte[8];
            Array.Copy(hash, 0, key, 0, 24);
            // A SHA-256 hash is 32 bytes, so 24 plus 8 uses all of it, and the key and IV share no
            // bytes.
            Array.Copy(hash, 24, iv, 0, 8);
            using (TripleDES des3 = TripleDES.Create())
            using (ICryptoTransform transform = encrypt ? des3.CreateEncryptor(key, iv) : des3.CreateDecryptor(key, iv))
            {
                // The whole input is handled in one call, and the default padding makes encrypted
                // output a multiple of 8 bytes.
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
