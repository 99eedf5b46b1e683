/*
 * Encrypts strings with DES into Base64 text and decrypts them back, using one static byte array
 * as both key and IV. The password overloads replace that array with the password plus "00" for a
 * single call, then restore the previous array.
 */
using System;
using System.Text;

using System.IO;
using System.Security.Cryptography;

namespace WebControlCS
{
    public class EncriptDecript
    {
        /// <summary>
        /// Shared by all calls; it must be exactly 8 bytes, the DES key size.
        /// </summary>
        static byte[] webendscbytes = Encoding.ASCII.GetBytes("ChangeMe");
        public static string Decrypt(string cryptedString)
        {
            if (String.IsNullOrEmpty(cryptedString))
            {
                // Null or empty input returns a single space rather than throwing.
                return " ";
            }
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream MStream = new MemoryStream(Convert.FromBase64String(cryptedString));
            CryptoStream CStream = new CryptoStream(MStream,
              des.CreateDecryptor(webendscbytes, webendscbytes),
              CryptoStreamMode.Read);
            StreamReader SReader = new StreamReader(CStream);
            return SReader.ReadToEnd();
        }
        public static string Decrypt(string cryptedString, string PWD)
        {
            byte[] defaultKey = webendscbytes;
            // A six-character ASCII password yields an 8-byte key, e.g. "abc123" becomes
            // "abc12300".
            webendscbytes = Encoding.ASCII.GetBytes(PWD + "00");
            // The finally block restores the previous key even if decryption throws.
            try { return Decrypt(cryptedString); }
            finally { webendscbytes = defaultKey; }
        }
        public static string Encrypt(string originalString, string PWD)
        {
            byte[] defaultKey = webendscbytes;
            webendscbytes = Encoding.ASCII.GetBytes(PWD + "00");
            try { return Encrypt(originalString); }
            finally { webendscbytes = defaultKey; }
        }
        public static string Encrypt(string originalString)
        {
            if (String.IsNullOrEmpty(originalString))
            {
                return " ";
            }
            DESCryptoServiceProvider DEScrypt = new DESCryptoServiceProvider();
            MemoryStream MStream = new MemoryStream();
            CryptoStream CStream = new CryptoStream(MStream,
              DEScrypt.CreateEncryptor(webendscbytes, webendscbytes),
              CryptoStreamMode.Write);
            StreamWriter streamWriter = new StreamWriter(CStream);
            streamWriter.Write(originalString);
            streamWriter.Flush();
            // Writes the final padded block; without it the output lacks its last block.
            CStream.FlushFinalBlock();
            streamWriter.Flush();
            // GetBuffer can include unused capacity, so only Length bytes are encoded.
            return Convert.ToBase64String(MStream.GetBuffer(), 0, (int)MStream.Length);
        }
    }
}
