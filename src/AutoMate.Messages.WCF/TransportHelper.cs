/*
 * Enciphers a string as Base64 AES ciphertext and deciphers it again, using a key and IV derived
 * from fixed data. Because both are the same on every run, text that SecureString enciphers comes
 * back when SecureString is called again with Unsecure set. The agent-properties helper applies
 * this to one password in place.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using AutoMate.Constructs.v11;

namespace AutoMate.Messages.WCF
{
    public static class TransportHelper
    {
        /// <summary>
        /// SHA-256 gives 32 bytes, so AES runs with a 256-bit key that is the same on every run.
        /// </summary>
        private static readonly byte[] s_Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("AutoMate.Messages.WCF.TransportHelper"));

        // Ciphers a password for the wire or the disk, or with Unsecure brings it back.
        public static string SecureString(string Value, bool Unsecure)
        {
            if (string.IsNullOrEmpty(Value))
                return Value;

            using (Aes aes = Aes.Create())
            {
                aes.Key = s_Key;
                // MD5 of the key gives 16 bytes, the AES block size, so enciphering and
                // deciphering share one IV.
                aes.IV = MD5.Create().ComputeHash(s_Key);
                ICryptoTransform transform = Unsecure ? aes.CreateDecryptor() : aes.CreateEncryptor();
                byte[] input = Unsecure ? Convert.FromBase64String(Value) : Encoding.UTF8.GetBytes(Value);
                // With the default CBC mode and PKCS7 padding, "hello" (5 bytes) pads to one
                // 16-byte block, which becomes 24 Base64 characters. A Base64 string that does not
                // decipher throws here.
                byte[] output = transform.TransformFinalBlock(input, 0, input.Length);
                return Unsecure ? Encoding.UTF8.GetString(output) : Convert.ToBase64String(output);
            }
        }
        /// <summary>
        /// Only Password is rewritten, in the object passed. Calling this twice with the same
        /// Unsecure value enciphers or deciphers twice.
        /// </summary>
        public static void SecureAgentPropertiesContructForRuntime(AgentPropertiesConstruct Properties, bool Unsecure)
        {
            Properties.Password = SecureString(Properties.Password, Unsecure);
        }
    }
}
