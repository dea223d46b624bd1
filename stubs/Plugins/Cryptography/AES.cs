// Stand-in for Common.Cryptography.AES: AES-256-CBC text encryption with a password, optional deflate, Base64 output.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Common.Cryptography
{
    /// <summary>
    /// Output is Base64(IV[16] + AES-256-CBC/PKCS7(data)), the key being SHA-256 of the UTF-8 password and the
    /// data the UTF-8 text, raw-deflated first when compress is set.
    /// </summary>
    public static class AES
    {
        /// <summary>Encrypts the text with the password under a fresh random IV.</summary>
        public static string Encrypt(string data, string key, bool compress)
        {
            byte[] plain = Encoding.UTF8.GetBytes(data);
            if (compress)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (DeflateStream ds = new DeflateStream(ms, CompressionLevel.Optimal)) { ds.Write(plain, 0, plain.Length); }
                    plain = ms.ToArray();
                }
            }
            using (Aes aes = Create(key))
            {
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                byte[] output = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(output, 0);
                cipher.CopyTo(output, aes.IV.Length);
                return Convert.ToBase64String(output);
            }
        }

        /// <summary>Decrypts what Encrypt gave with the same password and flag; "" gives "", bad data throws.</summary>
        public static string Decrypt(string data, string key, bool compress)
        {
            if (string.IsNullOrEmpty(data)) { return string.Empty; }
            byte[] input = Convert.FromBase64String(data);
            if (input.Length < 32) { throw new CryptographicException("AES.Decrypt: data too short."); }
            byte[] plain;
            using (Aes aes = Create(key)) { plain = aes.DecryptCbc(input.AsSpan(16), input.AsSpan(0, 16)); }
            if (compress)
            {
                using (DeflateStream ds = new DeflateStream(new MemoryStream(plain), CompressionMode.Decompress))
                using (MemoryStream ms = new MemoryStream())
                {
                    ds.CopyTo(ms);
                    plain = ms.ToArray();
                }
            }
            return Encoding.UTF8.GetString(plain);
        }

        /// <summary>An AES-256 instance keyed with SHA-256 of the password.</summary>
        private static Aes Create(string key)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty));
            return aes;
        }
    }
}
