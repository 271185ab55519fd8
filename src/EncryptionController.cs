/*
 * Encrypts a string with Triple DES and returns it as Base64, and reverses that. Both directions
 * derive the key from a passphrase the same way, so a ciphertext only decrypts with the passphrase
 * that made it. A failure in either direction is traced and reported as a null result instead of
 * an exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Provides Methods for Encryption and Decryption of Strings
    /// </summary>
    public class EncryptionController
    {
        /// <summary>
        /// Used encryption algorithm
		/// </summary>
        private const string ALGORITHM = "RC2";

        /// <summary>
        /// Used hashalgorithm algorithm for salting
		/// </summary>
        private const string HASH_ALGORITHM = "MD5";

        /// <summary>
        /// Encrtypes string
        /// </summary>
        /// <returns>Base64 string, or null if the encryption failed</returns>
        public static string EncryptString(string messageToEncrypt, string codingKey)
        {
            try
            {
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();

                // The IV and the key derivation below must stay identical in DecryptString, or
                // existing ciphertexts can no longer be decrypted.
                provider.IV = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(codingKey, new byte[0]);
                // A 128-bit size yields a 16-byte key, which Triple DES accepts in its two-key
                // form.
                provider.Key = pdb.CryptDeriveKey(ALGORITHM, HASH_ALGORITHM, 128, provider.IV);

                // The length only sets the initial capacity; the stream grows as needed.
                MemoryStream memoryStream = new MemoryStream(messageToEncrypt.Length * 2);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, provider.CreateEncryptor(), CryptoStreamMode.Write);

                byte[] writePass = UTF8Encoding.UTF8.GetBytes(messageToEncrypt);

                cryptoStream.Write(writePass, 0, writePass.Length);
                // Flushing pads and writes the last block; without it the final bytes never reach
                // the memory stream.
                cryptoStream.FlushFinalBlock();

                byte[] retval = new byte[memoryStream.Length];

                // read bits
                memoryStream.Position = 0;
                memoryStream.Read(retval, 0, (int)memoryStream.Length);
                // Closing the crypto stream also closes the memory stream, so the result is copied
                // out first.
                cryptoStream.Close();

                return Convert.ToBase64String(retval);
            }
            catch (Exception ex)
            {
                // Any failure, including a null message reaching .Length, is traced here and the
                // method returns null, so callers must check for null.
                Tracer.Error(ex, "Unexpected exception during string encryption.");
            }
            return null;
        }

        /// <summary>
        /// Decryptes Base64 string
        /// </summary>
        /// <param name="codingKey">specifies encryption key</param>
        /// <returns>Decrypted string, or null if the decryption failed</returns>
        public static string DecryptString(string encryptedMessage, string codingKey)
        {
            try
            {
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();

                provider.IV = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };
                PasswordDeriveBytes pdb = new PasswordDeriveBytes(codingKey, new byte[0]);
                provider.Key = pdb.CryptDeriveKey(ALGORITHM, HASH_ALGORITHM, 128, provider.IV);

                // Malformed Base64 throws FormatException here, which ends in a null result.
                byte[] buffer = Convert.FromBase64String(encryptedMessage);

                MemoryStream memoryStream = new MemoryStream(encryptedMessage.Length);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, provider.CreateDecryptor(), CryptoStreamMode.Write);

                cryptoStream.Write(buffer, 0, buffer.Length);
                // A final block whose padding does not check out throws here and ends in a null
                // result.
                cryptoStream.FlushFinalBlock();

                byte[] retval = new byte[memoryStream.Length];

                // read bits
                memoryStream.Position = 0;
                memoryStream.Read(retval, 0, (int)memoryStream.Length);
                cryptoStream.Close();

                // The bytes are read as UTF-8, matching how EncryptString encoded the message.
                return UTF8Encoding.UTF8.GetString(retval);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex, "Unexpected exception during string decryption.");
            }
            return null;
        }
    }
}
