/*
 * Encrypts and decrypts strings with AES-256 in CBC mode, using a key hashed from a password.
 * Encrypt writes UTF-8 text through a CryptoStream and returns Base64. Decrypt reverses this and
 * reports the outcome through a CryptoObject instead of throwing. Both directions build the key
 * with GenerateKey and use a 16-byte IV of default bytes, which is why text from Encrypt can be
 * read back by Decrypt. The argument order differs: Encrypt takes the password first, while
 * Decrypt takes it second.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace CoreAutentico.crypto
{
    public static class AESCrypt
    {
        /// <summary>
        /// Every Encrypt call shares this array, and nothing here reassigns it; AES_Decrypt builds
        /// its own 16-byte array with the same default contents.
        /// </summary>
        private static byte[] IV = new byte[16];
        public static string Encrypt(string password, string message)
        {
            byte[] enc_bytes;
            using (AesCryptoServiceProvider aes = new AesCryptoServiceProvider())
            {
                aes.BlockSize = 128;
                aes.KeySize =256;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.IV = IV;
                aes.Key = GenerateKey(password);

                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sw = new StreamWriter(cs))
                        {
                            sw.Write(message);
                        }
                        // This is read only after the StreamWriter is disposed, because disposing
                        // it closes the CryptoStream, which writes the final PKCS7-padded block;
                        // reading earlier would drop that block. MemoryStream.ToArray still works
                        // on the closed stream.
                        enc_bytes = ms.ToArray();
                    }
                }
            }
            return Convert.ToBase64String(enc_bytes); ;
        }

        /// <summary>
        /// The password is lowercased before SHA-256, so "AB12" and "ab12" give the same 32-byte
        /// key; a null password throws NullReferenceException.
        /// </summary>
        private static byte[] GenerateKey(string password)
        {
            SHA256 sha256Hash = SHA256.Create();
            byte[] bytes = Encoding.UTF8.GetBytes(password.ToLower());
            byte[] hash = sha256Hash.ComputeHash(bytes);
            return hash;
        }

        /// <summary>
        /// Only malformed Base64 (FormatException) and bad padding or data (CryptographicException)
        /// are caught and stored in Exception, which leaves Status NOT_VALID; other errors, such as
        /// a null argument, propagate.
        /// </summary>
        public static CryptoObject Decrypt(string input_base64, string password)
        {
             CryptoObject ret = new CryptoObject();
             try
             {
                 byte[] message = Convert.FromBase64String(input_base64);
                 byte[] psw = GenerateKey(password);
                 ret.Payload= AES_Decrypt(message, psw);
                ret.Status = CryptoStatus.VALID;
             }
             catch(FormatException ex)
             {
                 ret.Exception = ex;
             }
             catch(CryptographicException ex)
             {
                 ret.Exception = ex;
             }
             return ret;
        }

        private static string AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            string decryptedText = "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;                   
                    AES.Key = passwordBytes;
                    AES.IV = new byte[16];
                    AES.Padding = PaddingMode.PKCS7;
                    AES.Mode = CipherMode.CBC;
                    var bytes = bytesToBeDecrypted;
                    var decryptor = AES.CreateDecryptor();
                    using (var cms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(bytes, 0, bytes.Length);
                            // This flushes the last block and strips the padding before the
                            // plaintext is read out of ms.
                            cs.FlushFinalBlock();
                            decryptedText = Encoding.UTF8.GetString(ms.ToArray());
                            cs.Close();

                        }
                        ms.Close();
                    }
                }
            }
            return decryptedText;
        }
    }
}
