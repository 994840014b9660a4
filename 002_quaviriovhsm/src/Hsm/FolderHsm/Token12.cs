/*
 * Presents one slot of a PKCS#12 folder store as an IToken. The constructor loads the slot's store
 * through Pkcs12Folder and caches the first key entry's certificate, chain and key pair.
 * GetPublicKey, GetPrivateKey, HasKey, HasPrivKey, GetKeyType and ToPkcs12Store read that cache.
 * Lookups, signing, CSRs and key counts are delegated to the folder with the token's slot and PIN.
 * GenKeyPair, AddCertificate and AddChain write to the folder and refresh the matching cached
 * field, so the cache follows only changes made through this instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;
using static quavirio.vhsm.Util.AlgorithmUtil;
using static quavirio.vhsm.Util.Certs;

namespace quavirio.vhsm.Hsm.FolderHsm
{
    /// <summary>
    /// Token zapisany w p12
    /// </summary>
    internal class Token12 : IToken
    {
        public String Label { get => _label; set => _label = value; }
        public string Alias { get => _alias; set => _alias = value; }
        public ulong Slot { get => _slot; set => _slot = value; }
        /// <summary>
        /// The PIN can be replaced from outside but is read only inside the token, where it is
        /// passed with the slot to the folder's store operations.
        /// </summary>
        public String Pin { private get => _pin; set => _pin = value; }

        private readonly log4net.ILog _log = log4net.LogManager.GetLogger(nameof(Token12));

        private string _label;

        private string _alias;

        private ulong _slot;

        private string _pin;

        private X509CertificateEntry _certificate = null;

        /// <summary>
        /// Starts as an empty list rather than null, so ToPkcs12Store can size its array before any
        /// chain is loaded or added.
        /// </summary>
        private IList<X509CertificateEntry> _chain = new List<X509CertificateEntry>();

        /// <summary>
        /// Null until the constructor finds a key entry or GenKeyPair runs; until then the members
        /// that read it directly throw, while HasKey and HasPrivKey return false.
        /// </summary>
        private AsymmetricCipherKeyPair _keyPair = null;

        private Pkcs12Folder _pkcs12Folder;
        /// <summary>
        /// A null store from the folder, or one without a key entry, leaves certificate, chain
        /// and key pair unset, so GetPublicKey, GetPrivateKey and GetKeyType will throw until a
        /// key is generated or loaded.
        /// </summary>
        internal Token12(Pkcs12Folder p12Hsm, ulong slot, string label, string upin)
        {
            this._pkcs12Folder = p12Hsm;
            this._slot = slot;
            this._pin = upin;
            this._label = label;

            Pkcs12Store p12 = p12Hsm.LoadPkcs12Store(slot, label, upin);
            // Only the first key entry is used; a store with no key entry leaves the token without
            // certificate and key pair.
            string alias = p12 == null ? null : firstAlias(p12);
            if(alias != null) // brak uwierzytelnienia lub klucza
            {
                _certificate = p12.GetCertificate(alias);
                _chain = p12.GetCertificateChain(alias);
                AsymmetricKeyEntry priv = p12.GetKey(alias);
                // The public half comes from the certificate, not from the key entry, so the pair
                // holds whatever public key that certificate carries.
                _keyPair = new AsymmetricCipherKeyPair(_certificate.Certificate.GetPublicKey(), priv.Key);
            }
            
        }
        
        /// <summary>
        /// Zwraca alias obiektu typu klucz - certyfikat
        /// </summary>
        /// <param name="pkcs12"></param>
        /// <returns></returns>
        private static string firstAlias(Pkcs12Store pkcs12)
        {
            // pierwszy alias obiektu typu klucz
            string alias = null;
            // Scans aliases in the order the store enumerates them and stops at the first one
            // holding a private key; certificate-only entries are skipped, and null is returned
            // when there is none.
            foreach (string a in pkcs12.Aliases)
            {
                if (pkcs12.IsKeyEntry(a))
                {
                    alias = a;
                    break;
                }
            }
            return alias;
        }

        /// <summary>
        /// Zwraca token jako bajty pkcs12 
        /// </summary>
        /// <param name="pin"> hasło dla certyfikatu szyfrującego zawartość pliku</param>
        /// <returns></returns>
        public byte[] ToPkcs12Store(string pin)
        {
            // zapis do skomplikowany, bo trzeba liste dostarczyć jako bajty
            Pkcs12Store p12 = new Pkcs12StoreBuilder().Build();
            // Copies the cached chain, in its current order, into the array form that SetKeyEntry
            // takes.
            X509CertificateEntry[] chain = new X509CertificateEntry[_chain.Count];
            int i = 0;
            foreach (var e in _chain)
            {
                chain[i++] = e;
            }
            // Requires a key pair from the constructor or GenKeyPair; only the private key is
            // stored, under Alias, together with the cached chain.
            p12.SetKeyEntry(Alias, new AsymmetricKeyEntry(this._keyPair.Private), chain);

            MemoryStream stream = new MemoryStream();
            // The PIN becomes the store password and a fresh SecureRandom feeds the encryption, so
            // two calls can give different bytes for the same content. The bytes are only
            // returned, not written to the folder.
            p12.Save(stream, pin.ToCharArray(), new SecureRandom());
            return stream.ToArray();
        }

        /// <summary>
        /// Zapisuje aktualne objekty jako plik p12
        /// </summary>
        public void MakeP12Store()
        {
            // The folder is given only the slot and PIN, so it writes from its own state for the
            // slot, not from this token's cached fields.
            _pkcs12Folder.MakeP12Store(_slot, _pin);
        }

        public void AddCertificate(X509Certificate cert, string alias = null)
        {
            // Replaces the cached certificate but leaves the key pair and chain as they were; the
            // folder stores the certificate under the alias, which may be null.
            _certificate = new X509CertificateEntry(cert);
            _pkcs12Folder.AddCert(cert, alias, this._slot, _pin);
        }

        public void AddChain(IList<X509Certificate> chain, string alias)
        {
            // Sort from Certs is called for its effect on the list before the copy, so the cached
            // chain follows the order it leaves; every certificate goes to the folder under the
            // same alias.
            Sort(chain);
            X509CertificateEntry[] p12chain = new X509CertificateEntry[chain.Count];
            int i = 0;
            foreach (var c in chain)
            {
                p12chain[i++] = new X509CertificateEntry(c);
                _pkcs12Folder.AddCert(c, alias, this._slot, _pin);
            }
            // The cached chain is replaced, not merged, so a later ToPkcs12Store writes only this
            // chain.
            this._chain = p12chain;
        }

        public X509Certificate GetCertificate(byte[] hash = null)
        {
            return _pkcs12Folder.GetCert(hash, this._slot, this._pin);
        }

        public IList<X509Certificate> GetCertificates(X509Name subject, BigInteger serial, X509Name issuer)
        {
            return _pkcs12Folder.GetCerts(subject, serial, issuer, _slot, _pin);
        }

        public IList<X509Certificate> GetCertificatesWithPrivateKeyHandle(bool outdated)

        {
            return _pkcs12Folder.GetCertsWithPrvKey(outdated, _slot, _pin); 
        }

        public AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, string alias)
        {
            _pkcs12Folder.GenKeyPair(keyType, keyLen, alias, _slot, _pin);
            // The pair is generated inside the folder and then read back by slot, not by alias, so
            // the cache holds whatever the folder reports for the slot afterwards.
            _keyPair = _pkcs12Folder.GetKeyPair(_slot, _pin);
            return _keyPair.Public;
        }

        /// <summary>
        /// Maps the three EC lengths to SEC prime curves; any other value, such as 256 or an RSA
        /// length like 2048, falls back to secp224r1.
        /// </summary>
        private DerObjectIdentifier ecKeyLenToId(uint keyLen)
        {
            // tylko tyle jest
            switch (keyLen)
            {
                case (uint)KeyLen.EC_224: return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP224r1;
                case (uint)KeyLen.EC_384: return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP384r1;
                case (uint)KeyLen.EC_521: return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP521r1;
                default: 
                    return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP224r1;
            }
        }

        /// <summary>
        /// Zwraca pierwszy certyfikat
        /// </summary>
        /// <returns></returns>
        public X509Certificate GetCertificate()
        {
            // A null start certificate asks the folder for the slot's chain; the first element is
            // returned, so the folder must yield at least one certificate.
            IList<X509Certificate> chain = _pkcs12Folder.GetChain(null, this._slot, this._pin);
            return chain[0];
        }

        /// <summary>
        /// Zwraca certyfikaty na tokenie
        /// </summary>
        /// <returns>lista certyfikatów</returns>
        public IList<X509Certificate> GetAllCertificates()
        {
            return this._pkcs12Folder.GetAllCertificates(this._slot, this._pin);
        }

        /// <summary>Sprawdza czy jest klucz pryw</summary>
        /// <returns toResult="true">jeżeli klucz prywatny jest załadowany</returns>
        public bool HasKey()
        {
            // False both when no key pair is cached and when the cached pair lacks a private part.
            return _keyPair?.Private != null;
        }

        /// <summary>
        ///  Tworzy żadanie ceryf PKCS10
        /// </summary>
        /// <param name="x500Name">atrybuty w formacie rfc2253</param>
        /// <param name="pubKey">klucz publiczny</param>
        /// <param name="hashAlgorithm">funkcja skrótu do podpisu</param>
        /// <returns>żądanie w wersji PKCS10</returns>
        public Pkcs10CertificationRequest GenP10CSR(string x500Name, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm)
        {
            Pkcs10CertificationRequest req = _pkcs12Folder.GetCSR(x500Name, pubKey, hashAlgorithm, _slot, _pin);

            return req;
        }

        public IList<X509Certificate> GetChain(X509Certificate cert)
        {
            IList<X509Certificate> chain = _pkcs12Folder.GetChain(cert, this._slot, this._pin);
            return chain;
        }

        public AsymmetricKeyParameter GetPublicKey(string alias = null)
        {
            // The alias is ignored and the cached public key is returned; a missing key pair
            // throws.
            return _keyPair.Public;
        }

        public IList<AsymmetricKeyParameter> GetAllPublicKeys()
        {
            throw new NotImplementedException(" Metoda niezaimplementowana");
        }

        public int NumberOfPrivKeys()
        {
            return _pkcs12Folder.GetPrivKeysNumber(_slot, _pin);
        }

        public AsymmetricKeyParameter GetPrivateKey()
        {
            // Returns the cached private key parameters themselves; throws when no key pair is
            // loaded.
            return _keyPair.Private;
        }

        public byte[] Signature(byte[] data, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm)
        {
            byte[] signature = _pkcs12Folder.Signature(data, pubKey, hashAlgorithm, _slot, _pin);
            return signature;
        }

        public bool Verification(byte[] hash, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm)
        {
            // Verified with the given public key under the same algorithm name the folder signs with.
            return _pkcs12Folder.Verify(hash, signature, pubKey, hashAlgorithm);
        }

        /// <summary>
        /// True only when the loaded key pair is the one of the given public key.
        /// </summary>
        public bool HasPrivKey(AsymmetricKeyParameter pubKey)
        {
            // Relies on BouncyCastle key-parameter equality, which compares key values, so a
            // separately decoded copy of the same public key also matches.
            return _keyPair != null && _keyPair.Public.Equals(pubKey);
        }

        public byte[] Digest(byte[] toHash, HashAlgorithmName hashAlgorithm)
        {

            IDigest digest;
            // HashAlgorithmName compares by name, so only the four names below are accepted; MD5,
            // for instance, ends in the ArgumentException.
            if (hashAlgorithm.Equals(HashAlgorithmName.SHA1))
            {
                digest = new Org.BouncyCastle.Crypto.Digests.Sha1Digest();
            }
            else if (hashAlgorithm.Equals(HashAlgorithmName.SHA256))
            {
                digest = new Org.BouncyCastle.Crypto.Digests.Sha256Digest();
            }
            else if (hashAlgorithm.Equals(HashAlgorithmName.SHA384))
            {
                digest = new Org.BouncyCastle.Crypto.Digests.Sha384Digest();
            }
            else if (hashAlgorithm.Equals(HashAlgorithmName.SHA512))
            {
                digest = new Org.BouncyCastle.Crypto.Digests.Sha512Digest();
            }
            else
            {
                throw new ArgumentException("Nieobsługiwany algorytm " + hashAlgorithm.ToString());
            }
            digest.BlockUpdate(toHash, 0, toHash.Length);
            // The output size comes from the chosen digest: 20 bytes for SHA-1, 32 for SHA-256, 48
            // for SHA-384, 64 for SHA-512.
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return hash;
        }

        public ITokenInfo GetInfo()
        {
            // The slot's folder path serves both as the description and for the existence checks
            // below.
            string slotPath = _pkcs12Folder.Slot2Link(_slot);
            // Present means the slot directory exists and the folder reports a label; initialized
            // means the directory exists and the folder reports a key pair location. The
            // manufacturer and serial fields are left unset.
            return new Token11Info
            {
                SlotNumber = _slot,
                SlotDescription = slotPath,
                IsTokenPresent = Directory.Exists(slotPath) && _pkcs12Folder.Label(_slot) != null,
                TokenLabel = _label,
                TokenModel = "PKCS12Folder",
                IsTokenInitialized = Directory.Exists(slotPath) && _pkcs12Folder.KeyPairPlace(_slot) != null
            };
        }

        public string PrintInfo()
        {
            String rv = string.Format("Label : {0}\nSlot :\n\tNum : {1}\n", _label, _slot);
            // The cast selects the hash-based GetCert for a null argument, which asks the folder
            // for a certificate without filtering by hash.
            X509Certificate x = _pkcs12Folder.GetCert((byte[])null, _slot, _pin);
            if (x != null)
            {
                // Certificate details are appended only when the folder returns one; otherwise the
                // text ends after the slot number.
                rv += string.Format("\tSubject : {0}\n\tIssuer : {1}\n\tSerial : {2}", x.SubjectDN, x.IssuerDN, x.SerialNumber);
            }
            return rv;
        }

        public KeyType GetKeyType()
        {
            // Any key that is not an EC public key is reported as RSA, so UNKNOWN is never
            // returned here; a missing key pair throws.
            var key = _keyPair.Public;
            if (  key is Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)
            {
                return KeyType.EC;
            }
            else {
                return KeyType.RSA;
            }
        }
    }
}
