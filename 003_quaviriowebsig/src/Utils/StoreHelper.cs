/*
 * Packs a certificate chain and a private key into a BouncyCastle PKCS#12 store under a single key
 * entry aliased "rob". When no key is supplied, a new RSA key pair is generated with the bit
 * length of the first certificate's modulus, and its private half is stored. In that case the
 * store holds a freshly generated key rather than the key that belongs to the certificate.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System.Collections.Generic;

namespace quavirio.websig.Utils
{
  public class StoreHelper
  {
    public static Pkcs12Store CreateP12Store(IList<X509Certificate> chain, AsymmetricKeyParameter? privKey = null)
    {
      return CreateP12Store(ListToArray(chain), privKey);
    }

    public static Pkcs12Store CreateP12Store(X509Certificate[] chain, AsymmetricKeyParameter? privKey = null)
    {
      Pkcs12Store store = new Pkcs12Store();
      if (privKey == null) {
        // The first certificate must carry an RSA key; for any other key type the cast gives null
        // and reading Modulus throws.
        RsaKeyParameters pubKey = chain[0].GetPublicKey() as RsaKeyParameters;
        int keyLen = pubKey.Modulus.BitLength;
        // For example, a certificate with a 2048-bit modulus gets a freshly generated 2048-bit
        // key.
        privKey = GetKeyPair(keyLen).Private;
      }

      // The certificates keep the chain's order, with the first certificate first.
      store.SetKeyEntry("rob", new AsymmetricKeyEntry(privKey), Cert2Entry(chain));

      return store;
    }

    public static T[]? ListToArray<T>(IList<T>? list)
    {
      // A null list yields null rather than an empty array.
      if (list == null)
        return null;
      T[] array = new T[list.Count];
      int index = 0;
      foreach (var item in list) {
        array[index++] = item;
      }
      return array;
    }

    public static X509CertificateEntry[] Cert2Entry(X509Certificate[] certs)
    {
      X509CertificateEntry[] result = new X509CertificateEntry[certs.Length];
      for (int idx = 0; idx < certs.Length; ++idx) {
        result[idx] = new X509CertificateEntry(certs[idx]);
      }
      return result;
    }

    public static AsymmetricCipherKeyPair GetKeyPair(int keyLen)
    {
      SecureRandom random = new SecureRandom();

      // keyLen is the key size in bits, and each generation uses a new SecureRandom.
      KeyGenerationParameters param = new KeyGenerationParameters(random, keyLen);
      RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
      gen.Init(param);
      AsymmetricCipherKeyPair keyPair = gen.GenerateKeyPair();
      return keyPair;
    }
  }
}
