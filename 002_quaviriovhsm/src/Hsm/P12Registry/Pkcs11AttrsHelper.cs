using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using quavirio.vhsm.Util;

namespace quavirio.vhsm.Hsm.P12Registry
{
    /// <summary>
    /// Nazwy algorytmów podpisu i identyfikatory kluczy (CKA_ID) wspólne dla tokenów p12 i PKCS#11
    /// </summary>
    internal static class Pkcs11AttrsHelper
    {
        /// <summary>
        /// Nazwa algorytmu podpisu BouncyCastle, np. SHA256WITHRSA, SHA256WITHRSAANDMGF1 (PSS) lub SHA256WITHECDSA.
        /// PSS jest wybierany globalnie przez IToken.RSA_SIGNATURE_PADDING.
        /// </summary>
        public static string SignatureAlgorithm(AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithmName)
        {
            string hash = AlgorithmUtil.NameOfAlgorithm(hashAlgorithmName);
            if (pubKey is ECPublicKeyParameters)
            {
                return hash + "WITHECDSA";
            }
            if (IToken.RSA_SIGNATURE_PADDING == RSASignaturePadding.Pss)
            {
                return hash + "WITHRSAANDMGF1";
            }
            return hash + "WITHRSA";
        }

        /// <summary>
        /// CKA_ID wiążący klucz prywatny, publiczny i certyfikat: SHA-1 z SubjectPublicKeyInfo klucza publicznego.
        /// </summary>
        public static byte[] KeyId(AsymmetricKeyParameter pubKey)
        {
            byte[] spki = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pubKey).GetDerEncoded();
            return AlgorithmUtil.ComputeHash(spki, HashAlgorithmName.SHA1);
        }
    }
}
