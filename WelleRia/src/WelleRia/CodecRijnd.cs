/*
 * Encrypts strings to bytes and decrypts them back with Rijndael. The key and IV live in static
 * fields shared by every caller. Init replaces both for the whole process, and Encrypt and Decrypt
 * read them on each call, so data must be decrypted with the same pair it was encrypted with.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WelleRia
{
    public static class CodecRijnd
    {
        private static byte[] key = Encoding.UTF8.GetBytes(@"YOUR_16BYTE_KEY_");//16 or 24 or 32
        private static byte[] iv = Encoding.UTF8.GetBytes(@"YOUR_16BYTE_IV__");

        /// <summary>
        /// After UTF-8 encoding, the IV must be 16 bytes, or setting it on the algorithm throws. A
        /// non-ASCII character takes more than one byte.
        /// </summary>
        public static void Init(string keyData, string ivData)
        {
            key = Encoding.UTF8.GetBytes(keyData);
            iv = Encoding.UTF8.GetBytes(ivData);
        }

        public static byte[] Encrypt(string data)
        {

            // Empty input gives null here, while Decrypt gives an empty string for empty input.
            if (data == null || data.Length <= 0)
                return null;
            if (key == null || key.Length <= 0)
                return null;
            if (iv == null || iv.Length <= 0)
                return null;

            byte[] encrypted;
            using (Rijndael rijAlg = Rijndael.Create())
            {

                rijAlg.Key = key;
                rijAlg.IV = iv;

                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer closes the crypto stream, which writes the final
                        // padded block. Reading the memory stream before this would drop that
                        // block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(data);
                        }
                        // ToArray still works after the writer chain has closed the memory stream.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;

        }

        public static string Decrypt(byte[] data)
        {
            if (data == null || data.Length <= 0)
                return "";
            if (key == null || key.Length <= 0)
                return "";
            if (iv == null || iv.Length <= 0)
                return "";
            string d = null;
            using (Rijndael rijAlg = Rijndael.Create())
            {

                rijAlg.Key = key;
                rijAlg.IV = iv;

                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(data))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // A wrong key, a wrong IV or altered data normally fails when the
                            // padding is removed and throws an exception, which nothing here
                            // catches.
                            d = srDecrypt.ReadToEnd();
                        }

                    }
                }
            }

            return d;
        }
    }
}
