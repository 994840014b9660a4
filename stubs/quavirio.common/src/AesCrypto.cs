// Stands in for quavirio.common.AesCrypto from the house library quavirio.common (not to be had):
// symmetric encryption of a text with a shared password, as 010 Autoryzacja uses it for its challenge.
// Only the members that caller uses. The key is derived from the password (PBKDF2-SHA256, random salt);
// the result is base64 of salt | IV | AES-256-CBC ciphertext.
using System;
using System.Security.Cryptography;
using System.Text;

namespace quavirio.common
{
    public static class AesCrypto
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 100000;

        /// <summary>
        /// Szyfruje tekst hasłem, zwraca base64
        /// </summary>
        public static string EncryptString(string password, string plain)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using Aes aes = Aes.Create();
            aes.Key = DeriveKey(password, salt);
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);

            byte[] result = new byte[SaltSize + IvSize + cipher.Length];
            Buffer.BlockCopy(salt, 0, result, 0, SaltSize);
            Buffer.BlockCopy(aes.IV, 0, result, SaltSize, IvSize);
            Buffer.BlockCopy(cipher, 0, result, SaltSize + IvSize, cipher.Length);
            return Convert.ToBase64String(result);
        }

        /// <summary>
        /// Odszyfrowuje tekst (base64 z EncryptString) hasłem
        /// </summary>
        public static string DecryptString(string password, string b64)
        {
            byte[] data = Convert.FromBase64String(b64);
            if (data.Length < SaltSize + IvSize)
            {
                throw new CryptographicException("Za krótki szyfrogram");
            }
            byte[] salt = data.AsSpan(0, SaltSize).ToArray();
            byte[] iv = data.AsSpan(SaltSize, IvSize).ToArray();
            using Aes aes = Aes.Create();
            aes.Key = DeriveKey(password, salt);
            byte[] plain = aes.DecryptCbc(data.AsSpan(SaltSize + IvSize), iv);
            return Encoding.UTF8.GetString(plain);
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
        }
    }
}
