/*
 * Maps between hash algorithm names, digest lengths and signature algorithm identifiers, and
 * computes digests with the .NET HashAlgorithm classes. The name and length lookups recognize only
 * SHA1, SHA256, SHA384 and SHA512. Some of them fall back to SHA256 on other input and others
 * throw, so each method fails in its own way. SignatureAlgorithmIdentifier and
 * CombineAlgorithmIdentifier turn a BouncyCastle key plus a hash into an ASN.1 identifier. They
 * read the shared IToken.RSA_SIGNATURE_PADDING setting to choose between PSS and PKCS#1 for RSA.
 */
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;

namespace quavirio.vhsm.Util
{
    public class AlgorithmUtil
    {

        public static byte[] ComputeHash(byte[] data, HashAlgorithmName hashAlgName)
        {
            // HashAlgorithm.Create resolves the algorithm from its name string, such as "SHA256";
            // the instance is disposed after this one digest.
            using (HashAlgorithm hashAlg = HashAlgorithm.Create(hashAlgName.Name))
            {
                return hashAlg.ComputeHash(data);
            }
        }

        public static string Sha256(byte[] data)
        {
            byte[] hash = ComputeHash(data, HashAlgorithmName.SHA256);
            // BitConverter yields uppercase byte pairs separated by dashes; removing the dashes
            // leaves 64 hex characters for the 32-byte digest.
            return BitConverter.ToString(hash).Replace("-", String.Empty);
        }


        public static HashAlgorithmName NameOfAlgorithm(string digestAlg)
        {
            HashAlgorithmName result;
            // Case and dashes are ignored, so "sha-384" matches SHA384; a null argument throws on
            // ToUpper.
            String alg = digestAlg.ToUpper().Replace("-", "");
            switch (alg)
            {
                case @"SHA1":
                    result = HashAlgorithmName.SHA1;
                    break;
                case @"SHA256":
                    result = HashAlgorithmName.SHA256;
                    break;
                case @"SHA384":
                    result = HashAlgorithmName.SHA384;
                    break;
                case @"SHA512":
                    result = HashAlgorithmName.SHA512;
                    break;
                // Any unrecognized name, such as "MD5", becomes SHA256 rather than throwing.
                default:
                    result = HashAlgorithmName.SHA256;
                    break;
            };
            return result;
        }

        public static HashAlgorithmName DetectHashAlgorithmName(byte[] hash)
        {

            // The digest length alone picks the algorithm. A null array makes the null-conditional
            // yield null, which lands in the default branch and throws like any unsupported
            // length.
            switch (hash?.Length)
            {
                case 20:
                    return HashAlgorithmName.SHA1;
                case 32:
                    return HashAlgorithmName.SHA256;
                case 48:
                    return HashAlgorithmName.SHA384;
                case 64:
                    return HashAlgorithmName.SHA512;
                default:
                    throw new ArgumentException("Nieobsługiwany rodzaj skrótu");
            }
        }

        public static int HashLen(HashAlgorithmName hashAlgorithmName)
        {
            int hashAlgorithmLen;
            // Inverse of DetectHashAlgorithmName: it gives the digest size in bytes, which
            // SignatureAlgorithmIdentifier also uses as the PSS salt length.
            if (hashAlgorithmName.Equals(HashAlgorithmName.SHA1))
            {
                hashAlgorithmLen = 20;
            }
            else if (hashAlgorithmName.Equals(HashAlgorithmName.SHA256))
            {
                hashAlgorithmLen = 32;
            }
            else if (hashAlgorithmName.Equals(HashAlgorithmName.SHA384))
            {
                hashAlgorithmLen = 48;
            }
            else if (hashAlgorithmName.Equals(HashAlgorithmName.SHA512))
            {
                hashAlgorithmLen = 64;
            }
            else
            {
                // Any other algorithm, MD5 for example, ends here with an exception.
                throw new AggregateException("Niebsługiwany algorytm");
            }
            return hashAlgorithmLen;
        }


        public static string NameOfAlgorithm(HashAlgorithmName digestAlg)
        {
            // Unlike HashLen, an unrecognized algorithm returns this SHA256 default instead of
            // throwing.
            string alg = "SHA256";

            if (digestAlg == HashAlgorithmName.SHA1)
            {
                return "SHA1";
            }
            else if (digestAlg == HashAlgorithmName.SHA256)
            {
                return "SHA256";
            }
            else if (digestAlg == HashAlgorithmName.SHA384)
            {
                return "SHA384";
            }
            else if (digestAlg == HashAlgorithmName.SHA512)
            {
                return "SHA512";
            }

            return alg;
        }

        public static string ValusOfSignatureAlgorithm(KeyType keyType, HashAlgorithmName hashAlgorithm)
        {
            // Only EC gets the ECDSA prefix; every other KeyType, UNKNOWN included, yields RSA.
            // For example, EC with SHA384 gives "ECDSA_SHA384".
            string SignAlg = (keyType == KeyType.EC ? "ECDSA_" : "RSA_");
            SignAlg += NameOfAlgorithm(hashAlgorithm);
            return SignAlg;
        }


        public static KeyType PasrseKeyType(string alg)
        {
            string AlgU = alg.ToUpper();
            // This is a prefix match on the uppercased input, so "ecdsa" gives EC and "RSA-2048"
            // gives RSA; a null argument throws.
            if (AlgU.StartsWith("EC"))
            {
                return KeyType.EC;
            }
            else if (AlgU.StartsWith("RSA"))
            {
                return KeyType.RSA;
            }
            else
            {
                return KeyType.UNKNOWN;
            }
        }

        public static KeyLen ParseKeyLen(string len)
        {
            // Non-numeric text throws from UInt32.Parse, and the enum cast does not check that the
            // number is a defined KeyLen member.
            uint keyLen = UInt32.Parse(len);
            return (KeyLen)keyLen;
        }

        /// <summary>
        /// Signature algorithm identifier for certificates, CRLs and requests: RSASSA-PSS with its
        /// parameters when IToken.RSA_SIGNATURE_PADDING is PSS and the key is RSA, otherwise the OID
        /// from CombineAlgorithmIdentifier.
        /// </summary>
        public static AlgorithmIdentifier SignatureAlgorithmIdentifier(AsymmetricKeyParameter key, HashAlgorithmName han)
        {
            if (key is RsaKeyParameters && IToken.RSA_SIGNATURE_PADDING == RSASignaturePadding.Pss)
            {
                // One digest identifier, with explicit NULL parameters, serves both as the PSS
                // hash and as the MGF1 parameter.
                AlgorithmIdentifier hash = new AlgorithmIdentifier(Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(NameOfAlgorithm(han)), DerNull.Instance);
                // The salt length equals the digest length (32 for SHA256), and the trailer field
                // is 1.
                return new AlgorithmIdentifier(PkcsObjectIdentifiers.IdRsassaPss,
                    new RsassaPssParameters(hash, new AlgorithmIdentifier(PkcsObjectIdentifiers.IdMgf1, hash), new DerInteger(HashLen(han)), new DerInteger(1)));
            }
            // PKCS#1 padding, or any non-RSA key, gets the plain OID with no parameters.
            return new AlgorithmIdentifier(CombineAlgorithmIdentifier(key, han));
        }

        public static DerObjectIdentifier CombineAlgorithmIdentifier(AsymmetricKeyParameter key, HashAlgorithmName han)
        {
            DerObjectIdentifier algorithmIdentifier = null;
            // These checks test the base key classes, so public and private RSA or EC keys are
            // accepted alike.
            if (key is RsaKeyParameters)
            {
                if (han == HashAlgorithmName.SHA1)
                {
                    algorithmIdentifier = new DerObjectIdentifier(PkcsObjectIdentifiers.Sha1WithRsaEncryption.Id);
                }
                else if (han == HashAlgorithmName.SHA256)
                {
                    algorithmIdentifier = new DerObjectIdentifier(PkcsObjectIdentifiers.Sha256WithRsaEncryption.Id);
                }
                else if (han == HashAlgorithmName.SHA384)
                {
                    algorithmIdentifier = new DerObjectIdentifier(PkcsObjectIdentifiers.Sha384WithRsaEncryption.Id);
                }
                else if (han == HashAlgorithmName.SHA512)
                {
                    algorithmIdentifier = new DerObjectIdentifier(PkcsObjectIdentifiers.Sha512WithRsaEncryption.Id);
                }
                else
                {
                    throw new ArgumentException("Nieobsługiwany algorytm skrótu han");
                }
            }
            else if (key is ECKeyParameters)
            {
                if (han == HashAlgorithmName.SHA1)
                {
                    algorithmIdentifier = new DerObjectIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha1.Id);
                }
                else if (han == HashAlgorithmName.SHA256)
                {
                    algorithmIdentifier = new DerObjectIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha256.Id);
                }
                else if (han == HashAlgorithmName.SHA384)
                {
                    algorithmIdentifier = new DerObjectIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha384.Id);
                }
                else if (han == HashAlgorithmName.SHA512)
                {
                    algorithmIdentifier = new DerObjectIdentifier(Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha512.Id);
                }
                else
                {
                    throw new ArgumentException("Nieobsługiwany algorytm skrótu han");
                }

            }
            else
            {
                // Keys that are neither RSA nor EC, such as DSA, are rejected here.
                throw new ArgumentException("Nieznany typ klucza asymentrycznego : key");
            }

            return algorithmIdentifier;
        }


    }
}
