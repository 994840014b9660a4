using System.Collections.Generic;
using System.Security.Cryptography;
using Net.Pkcs11Interop.HighLevelAPI;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace quavirio.vhsm.Hsm.Helper
{
    /// <summary>
    /// Interfejs pozwala wykonywać operacje slot na obiektach przy użyciu PKCS#11
    /// </summary>
    public interface IPkcs11SlotHelper
    {
        /// <summary> Dodaje certyfikat do tokena, jeżeli w ciągu pierwszego wystąpienia pasuje do któregoś z kluczy to zostaje przyporządkoway do klucza</summary>
        /// <param name="x509">certyfikat do dodania do tokena</param>
        /// <param name="alias">etykieta do dodania do certyfikatu</param>
        void AddCertificate(X509Certificate x509, string alias);

        /// <summary>
        /// Sprawdza czy na tokenie znajduje się klucz prywatny dla danego klucza publicznego
        /// </summary>
        /// <param name="pubKey">klucz publicznego do sprawdzenia</param>
        /// <returns>true jeżli istnieje klucz prywatny </returns>
        bool IsPrivKeyHandleFor(AsymmetricKeyParameter pubKey);
        /// <summary>
        /// Genereuje parę kluczy na tokenie
        /// </summary>
        /// <param name="keyType">Typ klucza</param>
        /// <param name="keyLen">Długość klucza</param>
        /// <param name="alias">etykieta klucza</param>
        /// <returns></returns>
        AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, string alias);
        AsymmetricKeyParameter GetPublicKey(string alias);
        IList<X509Certificate> GetAllCerts();
        IList<X509Certificate> GetAllCertsHavingPrvKeysOnSlot();
        IList<AsymmetricKeyParameter> GetAllPubKeys();
        int GetPrivKeysNumber();
        /// <summary>
        /// Argument order differs from IPkcs11.Signature: key and hash come before the data.
        /// </summary>
        byte[] Sign(AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithmName, byte[] dataToSign);
        bool Verify(byte[] hash, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm);
        /// <summary>
        /// Converts between module object handles and key parameters; prv selects the private or
        /// public handle.
        /// </summary>
        AsymmetricKeyParameter KeyParameterFromHandle(IObjectHandle keyHandle);
        IObjectHandle KeyHandleFromParameter(AsymmetricKeyParameter key, bool prv);
    }
}
