using System;
using System.Security.Cryptography;

namespace Zendanex.Framework.Security.Encryption
{
    /// <summary>
    /// Calcula hashes SHA de mensajes en base 64.
    /// </summary>
    public sealed class SHAEncryption
        {
            #region priavte constructor

            private SHAEncryption() { }

            #endregion

            /// <summary>
            /// Encrypts the sha1.
            /// </summary>
            /// <param name="message">Message to encrypt.</param>
            /// <returns>Message encrypted.</returns>
            public static string SHA1Encrypt(string message)
            {
                // The UTF-8 bytes of the text are hashed, so other systems produce the same string
                // only when they hash the same UTF-8 bytes. A null message throws.
                SHA1 SHA = new SHA1Managed();
                byte[] Message_sha_Bytes = System.Text.Encoding.UTF8.GetBytes(message);

                // The 20-byte SHA-1 digest becomes a 28-character Base64 string.
                return Convert.ToBase64String(SHA.ComputeHash(Message_sha_Bytes));
            }

            /// <summary>
            /// Encrypts the sha256.
            /// </summary>
            /// <param name="message">Message to encrypt.</param>
            /// <returns>Message encrypted.</returns>
            public static string SHA256Encrypt(string message)
            {
                SHA256 SHA = new SHA256Managed();
                byte[] Message_sha_Bytes = System.Text.Encoding.UTF8.GetBytes(message);

                // The 32-byte digest becomes a 44-character Base64 string.
                return Convert.ToBase64String(SHA.ComputeHash(Message_sha_Bytes));
            }

            /// <summary>
            /// Encrypts the SHA5 12.
            /// </summary>
            /// <param name="message">Message to encrypt.</param>
            /// <returns>Message encrypted.</returns>
            public static string SHA512Encrypt(string message)
            {
                SHA512 SHA = new SHA512Managed();
                byte[] Message_sha_Bytes = System.Text.Encoding.UTF8.GetBytes(message);

                // The 64-byte digest becomes an 88-character Base64 string.
                return Convert.ToBase64String(SHA.ComputeHash(Message_sha_Bytes));
            }

        }
    }
