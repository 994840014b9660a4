/*
 * Builds and checks a challenge-response authorization message: a constructor given a password
 * creates a random challenge and stores it with its AES-encrypted Base64 form, and the receiver
 * later calls CzyAutoryzacjaPoprawna with its own password to confirm the pair matches.
 */
using System;

using System.Security.Cryptography;
using System.Runtime.Serialization.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using quavirio.common;
using BELLAREN.Infrastructure.Commands;

namespace pa.common
{
    public class Autoryzacja : QueryDtoBase
    {
        public string Nonce { get; set; }

        public string IdCa { get; set; }
        public string Challange { get; set; }
        public string EncryptedChallanegeB64 { get; set; }
        public DateTime Timestamp { get; set; }

        public Autoryzacja() : this(null) { }

        /// <summary>
        /// A null password returns at once, leaving Challange and EncryptedChallanegeB64 null, as
        /// the parameterless constructor does.
        /// </summary>
        public Autoryzacja(string presharedPassword)
        {
            if (presharedPassword == null)
            {
                return;
            }
            string challange;
            string encryptedB64;
            KeySharing(presharedPassword, out challange, out encryptedB64);

            Challange = challange;
            EncryptedChallanegeB64 = encryptedB64;

        }

        public static void KeySharing(string pass, out string challange, out string encryptedB64)
        {
            // The challenge is 15 uppercase letters, produced by RandomString.
            challange = RandomString(15);
            encryptedB64 = AesCrypto.EncryptString(pass, challange);

        }

        public bool CzyAutoryzacjaPoprawna(string pass)
        {
            // The result is true only when decrypting the stored ciphertext with this password
            // gives back the stored challenge.
            string challange = AesCrypto.DecryptString(pass, EncryptedChallanegeB64);
            return String.Equals(Challange, challange);
        }

        public static String RandomString(int len)
        {
            var builder = "";
            for (var i = 0; i < len; i++)
            {

                // GetInt32(1, 27) yields 1 to 26, so adding 64 gives codes 65 to 90, the letters
                // 'A' to 'Z'.
                var c = (char)(RandomNumberGenerator.GetInt32(1, 27) + 64);

                builder += c;
            }

            return builder;
        }

    };
}
