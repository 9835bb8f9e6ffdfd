// Stand-in for DPAPI (System.Security.Cryptography.ProtectedData), which throws on Linux. Only the
// members the program calls. Data is sealed with AES-GCM under a key derived from this machine's id
// (/etc/machine-id) and the caller's entropy, so only this machine, given the same entropy, can
// unprotect it; a changed blob or other entropy fails with a CryptographicException, as in DPAPI.
using System.IO;
using System.Linq;
using System.Text;

namespace System.Security.Cryptography
{
    public enum DataProtectionScope
    {
        LocalMachine = 1,
    }

    public static class ProtectedData
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;

        /// <summary>
        /// The blob is nonce, tag and cipher text.
        /// </summary>
        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            byte[] blob = new byte[NonceSize + TagSize + userData.Length];
            Span<byte> nonce = blob.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using (AesGcm aes = new AesGcm(Key(optionalEntropy), TagSize))
            {
                aes.Encrypt(nonce, userData, blob.AsSpan(NonceSize + TagSize), blob.AsSpan(NonceSize, TagSize));
            }
            return blob;
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            if (encryptedData.Length < NonceSize + TagSize)
            {
                throw new CryptographicException("The data is invalid.");
            }
            byte[] userData = new byte[encryptedData.Length - NonceSize - TagSize];
            using (AesGcm aes = new AesGcm(Key(optionalEntropy), TagSize))
            {
                aes.Decrypt(encryptedData.AsSpan(0, NonceSize), encryptedData.AsSpan(NonceSize + TagSize), encryptedData.AsSpan(NonceSize, TagSize), userData);
            }
            return userData;
        }

        /// <summary>
        /// HKDF-SHA256 of the machine id, with the entropy as salt.
        /// </summary>
        private static byte[] Key(byte[] entropy)
        {
            string machineId = new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }.Where(File.Exists).Select(File.ReadAllText).FirstOrDefault()?.Trim();
            if (string.IsNullOrEmpty(machineId))
            {
                throw new CryptographicException("This machine has no machine id to derive a key from.");
            }
            return HKDF.DeriveKey(HashAlgorithmName.SHA256, Encoding.ASCII.GetBytes(machineId), 32, entropy ?? Array.Empty<byte>(), Encoding.ASCII.GetBytes("LocalMachine"));
        }
    }
}
