/*
 * Symmetric encryption of byte arrays under a passphrase. Both methods derive a 256-bit AES key as
 * the SHA-256 of the passphrase's ASCII bytes and use CBC with PKCS7 padding. EncryptByteArray
 * puts the 16-byte IV it used in front of the ciphertext, and DecryptByteArray reads exactly that
 * layout, so the two only work as a pair with the same passphrase.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace quavirio.vhsm.Util
{
    public class AES
    {

        private const int KEY_SIZE = 256;

        public static byte[] EncryptByteArray(byte[] toEncrypt, string key)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
                {
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.KeySize = KEY_SIZE;
                    aesAlg.BlockSize = 128;
                    aesAlg.Key = AlgorithmUtil.ComputeHash(Encoding.ASCII.GetBytes(key), HashAlgorithmName.SHA256);
                    // The provider supplies its own IV for this instance; it is kept so it can be
                    // stored in front of the ciphertext.
                    var iv = aesAlg.IV;
                    // Disposing the CryptoStream at the end of this using writes the final padded
                    // block, so output must only be read after it.
                    using (CryptoStream csEncrypt = new CryptoStream(output, aesAlg.CreateEncryptor(aesAlg.Key, iv), CryptoStreamMode.Write))
                        csEncrypt.Write(toEncrypt, 0, toEncrypt.Length);

                    var encrypted = output.ToArray();
                    // The layout is IV then ciphertext: a 20-byte input pads to 32 bytes, giving
                    // 48 bytes in all.
                    var combi = new byte[iv.Length + encrypted.Length];
                    Buffer.BlockCopy(iv, 0, combi, 0, iv.Length);
                    Buffer.BlockCopy(encrypted, 0, combi, iv.Length, encrypted.Length);
                    return combi;
                }
            }
        }

        public static byte[] DecryptByteArray(byte[] encrypted, string key)
        {
            // The first 16 bytes are taken as the IV, matching the 128-bit block size; an input
            // shorter than that cannot be split and throws.
            byte[] iv = new byte[16];
            byte[] encryptedByte = new byte[encrypted.Length - iv.Length];
            Buffer.BlockCopy(encrypted, 0, iv, 0, iv.Length);
            Buffer.BlockCopy(encrypted, iv.Length, encryptedByte, 0, encryptedByte.Length);
            using (MemoryStream output = new MemoryStream())
            {
                using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
                {
                    aesAlg.Mode = CipherMode.CBC;
                    aesAlg.Padding = PaddingMode.PKCS7;
                    aesAlg.KeySize = KEY_SIZE;
                    aesAlg.BlockSize = 128;
                    aesAlg.Key = AlgorithmUtil.ComputeHash(Encoding.ASCII.GetBytes(key), HashAlgorithmName.SHA256);

                    using (CryptoStream csEncrypt = new CryptoStream(output, aesAlg.CreateDecryptor(aesAlg.Key, iv), CryptoStreamMode.Write))
                        csEncrypt.Write(encryptedByte, 0, encryptedByte.Length);

                    return output.ToArray();
                }
            }
        }

    }
}
