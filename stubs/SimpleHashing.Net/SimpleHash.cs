// Stands in for the NuGet package SimpleHashing.Net (ISimpleHash / SimpleHash), which is not served.
// Only the members PasswordCryptoService calls: Compute and Verify. PBKDF2 (HMAC-SHA256) with a random
// salt; the hash string carries "iterations.salt.key" (salt and key in Base64), so Verify needs nothing else.
using System;
using System.Security.Cryptography;

namespace SimpleHashing.Net
{
    public interface ISimpleHash
    {
        string Compute(string password);

        bool Verify(string password, string passwordHashString);
    }

    public class SimpleHash : ISimpleHash
    {
        private const int Iterations = 50000;
        private const int SaltSize = 16;
        private const int KeySize = 32;

        public string Compute(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            var key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, KeySize);
            return Iterations + "." + Convert.ToBase64String(salt) + "." + Convert.ToBase64String(key);
        }

        public bool Verify(string password, string passwordHashString)
        {
            var parts = passwordHashString?.Split('.');
            if (parts == null || parts.Length != 3 || !int.TryParse(parts[0], out var iterations))
            {
                return false;
            }

            var salt = Convert.FromBase64String(parts[1]);
            var expected = Convert.FromBase64String(parts[2]);
            var key = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, expected.Length);
            return CryptographicOperations.FixedTimeEquals(key, expected);
        }
    }
}
