/*
 * Supplies the database password and creates it on first use. A machine-level environment variable
 * holds a DPAPI-protected Base64 value, and GetDBPassword reads it. If the variable is unset or
 * empty, it generates random text, protects it, stores it and then unprotects it. Encrypt and
 * Decrypt use the same GetEntropy bytes and LocalMachine scope, so a stored value only unprotects
 * on the same machine with the same E1 and E2 constants.
 */
using PellaRel.ZALSAREL.CoreLibrary.Constants;
using System;
using System.Security.Cryptography;
using System.Text;

namespace PellaRel.ZALSAREL.CoreLibrary.DataAccessService.DBSecurity
{
    /// <summary>
    /// This class protects the db credentials using Data Protection Api
    /// </summary>
    static class CredentialsProtection
    {
        public static string GetDBPassword()
        {
            string encryptedPassword = Environment.GetEnvironmentVariable("IGCCSVC_DB", EnvironmentVariableTarget.Machine);
            // Empty counts as unset, so clearing the variable makes the next call create and store
            // a new value.
            if (string.IsNullOrEmpty(encryptedPassword))
            {
                encryptedPassword = Encrypt(GeneratePassword());
                Environment.SetEnvironmentVariable("IGCCSVC_DB", encryptedPassword, EnvironmentVariableTarget.Machine);
            }

            return Decrypt(encryptedPassword);
        }

        private static string GeneratePassword()
        {
            using (var crypto = new RNGCryptoServiceProvider())
            {
                // 64 random bytes encode to an 88-character Base64 string (22 groups of 4
                // characters).
                byte[] passwordBytes = new byte[64];
                crypto.GetBytes(passwordBytes);
                return Convert.ToBase64String(passwordBytes);
            }
        }

        private static string Encrypt(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }

            var bytes = Encoding.UTF8.GetBytes(text);
            var encBytes = ProtectedData.Protect(bytes, GetEntropy(), DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(encBytes);
        }

        private static string Decrypt(string encryptedText)
        {
            if (String.IsNullOrEmpty(encryptedText))
            {
                return String.Empty;
            }

            var encBytes = Convert.FromBase64String(encryptedText);
            var bytes = ProtectedData.Unprotect(encBytes, GetEntropy(), DataProtectionScope.LocalMachine);
            return Convert.ToBase64String(bytes);
        }

        private static byte[] GetEntropy()
        {
            byte[] result = new byte[DBConstants.E1.Length];
            // E2 must be at least as long as E1, or indexing it throws.
            for (int i = 0; i < result.Length; i++)
                result[i] = (byte)(DBConstants.E1[i] ^ DBConstants.E2[i]);
            return result;
        }
    }
}
