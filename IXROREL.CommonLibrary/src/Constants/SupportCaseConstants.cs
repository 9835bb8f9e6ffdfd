/*
 * Holds support-case endpoints, case metadata strings and credential values stored as encrypted
 * byte blobs. Each credential property passes its blob to Decrypt. Decrypt splits the blob into an
 * IV, a key share and ciphertext, XORs the share with K1 to rebuild the AES key, and decrypts with
 * CBC and PKCS7. Encrypt writes blobs in the same order (IV, share, ciphertext), so a layout
 * change in one method must be matched in the other.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IXROREL.CommonLibrary.Constants
{
    public static class SupportCaseConstants
    {
        #region Emailer

        public const string CaseCreateUrl = "https://case-proxy.example/eip-m2s-svc-graphicsapi-passthrough/v1/graphicsapi/supportapi/services/apexrest/v1.0/createcase";
        public const string CaseActivityUrl = "https://case-proxy.example/eip-m2s-svc-caseactivity/v1/services/caseactivity";
        public const string CaseCreateNewURL = "https://api.example/m2r/v1/graphics/case/requests";
        public const string CaseActivityNewURL = "https://api.example/m2r/v1/graphics/case/activity-details";


        /// <summary>
        /// Shared XOR mask: the AES key is K1 XORed byte by byte with the share stored in each
        /// blob, so changing K1 stops existing blobs from decrypting correctly.
        /// </summary>
        private static readonly byte[] K1 = Encoding.UTF8.GetBytes("AES_KEY_PLACEHOLDER_000000000000");
        private static readonly byte[] ClientId_Combined = Encoding.UTF8.GetBytes("<ENCRYPTED_CLIENT_ID>");
        private static readonly byte[] ClientInfo_Combined = Encoding.UTF8.GetBytes("<ENCRYPTED_CLIENT_INFO>");
        private static readonly byte[] ClientCredentials_Combined = Encoding.UTF8.GetBytes("<ENCRYPTED_CLIENT_CREDENTIALS>");
        private static readonly byte[] CreateCase_Token_Combined = Encoding.UTF8.GetBytes("<ENCRYPTED_CREATE_CASE_TOKEN>");
        private static readonly byte[] UploadAttachment_Token_Combined = Encoding.UTF8.GetBytes("<ENCRYPTED_UPLOAD_ATTACHMENT_TOKEN>");

        /// <summary>
        /// Decrypts on every read and caches nothing, so each access repeats the AES work.
        /// </summary>
        public static string CreateCase_Token
        {
            get
            {
                return Decrypt(CreateCase_Token_Combined);
            }
        }

        public static string UploadAttachment_Token
        {
            get
            {
                return Decrypt(UploadAttachment_Token_Combined);
            }
        }

        public static string ClientCredentials
        {
            get
            {
                return Decrypt(ClientCredentials_Combined);
            }
        }

        public static string ClientId
        {
            get
            {
                return Decrypt(ClientId_Combined);
            }
        }

        public static string ClientInfo
        {
            get
            {
                return Decrypt(ClientInfo_Combined);
            }
        }

        public const string TokenUrl = "https://api.example/v1/auth/token";
        public const string FileattachmentName = "Diagnostic Report";
        public const string LogFileattachmentName = "Log File";
        public const string CaseSubject = "IGCC Case";
        public const string IGCCEasterEggCaseSubject = "IGCCEasterEgg Case";
        public const string ProductNodeId = "7264";
        public const string ProductEPMId = "80939";
        public const string APIOrigin = "Graphics";
        #endregion Emailer

        public const string TextType = "txt";
        public const string NoEndPoint = "No listener for endpoint";

        static byte[] Encrypt(string token)
        {
            byte[] encrypted;
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.GenerateKey();
                aesAlg.GenerateIV();
                byte[] clientCredentialsKey = aesAlg.Key;

                // The generated key becomes the stored share and the key used is K1 XOR share;
                // K1.Length sets the key size, so K1 must be a valid AES key length and no longer
                // than the generated key.
                byte[] buffer = new byte[K1.Length];

                for (int i = 0; i < K1.Length; ++i)
                    buffer[i] = (byte)(K1[i] ^ clientCredentialsKey[i]);

                aesAlg.Key = buffer;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            swEncrypt.Write(token);

                        // Read after the StreamWriter block ends, because its disposal closes the
                        // CryptoStream and writes the final padded block; reading earlier would
                        // drop that block.
                        encrypted = msEncrypt.ToArray();
                    }
                }

                // Example: a 16-byte IV, a 32-byte share and a 5-byte token padded to one 16-byte
                // block give a 64-byte blob.
                byte[] combined = new byte[aesAlg.IV.Length + clientCredentialsKey.Length + encrypted.Length];
                System.Array.Copy(aesAlg.IV, 0, combined, 0, aesAlg.IV.Length);
                System.Array.Copy(clientCredentialsKey, 0, combined, aesAlg.IV.Length, clientCredentialsKey.Length);
                System.Array.Copy(encrypted, 0, combined, aesAlg.IV.Length + clientCredentialsKey.Length, encrypted.Length);

                return combined;
            }
        }

        static string Decrypt(byte[] input)
        {
            string plaintext;

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Padding = PaddingMode.PKCS7;

                // Sizes come from the Aes defaults, not from the blob: a 128-bit block gives a
                // 16-byte IV and a 256-bit key gives a 32-byte share.
                byte[] iv = new byte[aesAlg.BlockSize / 8];
                byte[] clientCredentialsKey = new byte[aesAlg.KeySize / 8];
                // Ciphertext is what remains, so a 64-byte blob leaves 16 bytes; a blob shorter
                // than IV plus share makes this size negative, and the allocation throws
                // OverflowException.
                byte[] cipher = new byte[input.Length - clientCredentialsKey.Length - iv.Length];

                Array.Copy(input, iv, iv.Length);
                Array.Copy(input, iv.Length, clientCredentialsKey, 0, clientCredentialsKey.Length);
                Array.Copy(input, iv.Length + clientCredentialsKey.Length, cipher, 0, cipher.Length);

                byte[] key = new byte[aesAlg.KeySize / 8];

                // The loop runs K1.Length times over a KeySize/8 array: a longer K1 throws
                // IndexOutOfRangeException, and a shorter one leaves the trailing key bytes zero.
                for (int i = 0; i < K1.Length; ++i)
                    key[i] = (byte)(K1[i] ^ clientCredentialsKey[i]);

                aesAlg.Key = key;
                aesAlg.IV = iv;
                // CBC is also the Aes default, which Encrypt relies on.
                aesAlg.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipher))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Decodes as UTF-8, matching StreamWriter's default in Encrypt.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

            return plaintext;
        }

    }
}
