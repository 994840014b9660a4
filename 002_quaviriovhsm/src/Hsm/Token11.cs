/*
 * Binds one slot of an IPkcs11 back end to a user PIN and forwards each certificate, key, signing
 * and verification call to that back end with the slot number and PIN added. The slot is looked up
 * once at construction, by label or number, and its label is copied then; GenKeyPair reloads the
 * slot after generating keys. Digest is the one operation computed locally rather than by the back
 * end. Token11Info takes a snapshot of a Pkcs11Interop slot's slot and token details into settable
 * properties and formats them as text.
 */
using System;
using System.Collections.Generic;
using System.Security;

using log4net;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;

using quavirio.vhsm.Util;

namespace quavirio.vhsm.Hsm
{
    internal class Token11 : IToken
    {
        /// <summary>
        /// Static logger shared by every Token11 instance.
        /// </summary>
        private static ILog log = LogManager.GetLogger("Token11");

        /// <summary>
        /// Back end that receives every token operation.
        /// </summary>
        private IPkcs11 _p11;
        /// <summary>
        /// Cached slot whose Num is passed on each call; GenKeyPair replaces it.
        /// </summary>
        private Slot11 _slot;
        private String _pin;
        /// <summary>
        /// Copied from the slot at construction and not refreshed when GenKeyPair replaces _slot.
        /// </summary>
        private String _label;

        public String Label => _label;

        public String Alias => getAlias();

        public ulong Slot => _slot.Num;

        /// <summary>
        /// Callers can only set the PIN; each method reads _pin at call time, so a new value
        /// applies to every later call.
        /// </summary>
        public String Pin { private get => _pin; set => _pin = value; }

        /// <summary>
        /// Resolves the slot by label; a null result from GetSlot makes the private constructor
        /// throw ArgumentException.
        /// </summary>
        public Token11(IPkcs11 p11, String slotLabel, String upin)
            : this(p11, p11.GetSlot(slotLabel), upin)
        {
        }
        internal Token11(IPkcs11 p11, ulong slotNum, String upin)
            : this(p11, p11.GetSlot(slotNum), upin)
        {
        }
        /// <summary>
        /// All public constructors end here, so a missing slot is rejected before any field is set.
        /// </summary>
        private Token11(IPkcs11 p11, Slot11 slot, String upin)
        {
            if (slot == null)
            {
                throw new ArgumentException("Nie znaleziono slotu");
            }
            this._slot = slot;
            this._p11 = p11 as Pkcs11;
            this._label = _slot.Label;
            this._pin = upin;
        }

        private String getAlias()
        {
            return "";
        }

        /// <summary>
        /// Checks for a certificate with the same subject DN on this slot first and adds only when
        /// none is found; otherwise it logs and leaves the token unchanged, ignoring alias.
        /// </summary>
        public void AddCertificate(X509Certificate cert, String alias = null)
        {
            X509Certificate existing = _p11.GetCert(cert.SubjectDN, _slot.Num, _pin);
            if (existing == null)
            {
                _p11.AddCert(cert, alias, _slot.Num, _pin);
            }
            else
            {
                log.Info("Certyfikat " + cert.SubjectDN?.ToString() + " już istnieje. " + _slot?.ToString());
            }
        }

        public void AddChain(IList<X509Certificate> certs, String alias = null)
        {
            _p11.AddChain(certs, alias, _slot.Num, _pin);
        }

        /// <summary>
        /// Stores the array as one chain with no alias.
        /// </summary>
        public void AddCerts(X509Certificate[] certs)
        {
            this.AddChain(new List<X509Certificate>(certs), null);
        }

        /// <summary>
        /// The hash, including the null default, is passed straight to the back end, which chooses
        /// the certificate.
        /// </summary>
        public X509Certificate GetCertificate(byte[] hash = null)
        {
            return _p11.GetCert(hash, _slot.Num, _pin);
        }

        public IList<X509Certificate> GetCertificates(X509Name subject, Org.BouncyCastle.Math.BigInteger serial, X509Name issuer)
        {
            return _p11.GetCerts(subject, serial, issuer, _slot.Num, _pin);
        }

        public IList<X509Certificate> GetCertificatesWithPrivateKeyHandle(bool outdated)
        {
            return _p11.GetCertsWithPrvKey(outdated, _slot.Num, _pin);
        }

        public IList<X509Certificate> GetAllCertificates()
        {
            return _p11.GetAllCertificates(_slot.Num, _pin);
        }

        public IList<X509Certificate> GetChain(X509Certificate cert)
        {
            return _p11.GetChain(cert, _slot.Num, _pin);
        }

        public int NumberOfPrivKeys()
        {
            return _p11.GetPrivKeysNumber(_slot.Num, _pin);
        }

        /// <summary>
        /// When ONLY_ONE_KEY_ON_SLOT is set and the slot already holds a private key, nothing is
        /// generated. keyType, keyLen and alias are then ignored, and the existing public key is
        /// returned. NumberOfPrivKeys is evaluated first, so the back end is queried even when the
        /// flag is off.
        /// </summary>
        public AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, String alias)
        {
            AsymmetricKeyParameter rv;

            if (this.NumberOfPrivKeys() > 0 && IToken.ONLY_ONE_KEY_ON_SLOT)
            {
                log.Info("Klucze już istnieją!! " + _slot?.ToString());
                rv = this.GetPublicKey();
            }
            else
            {
                rv = _p11.GenKeyPair(keyType, keyLen, alias, _slot.Num, _pin);
                // Reloads the slot so _slot reflects its state after generation; _label keeps its
                // old value.
                _slot = _p11.GetSlot(_slot.Num);
                log.Debug("Generacja nowych kluczy!!");
            }
            return rv;
        }

        public Pkcs10CertificationRequest GenP10CSR(String x500Name, AsymmetricKeyParameter pubKey, System.Security.Cryptography.HashAlgorithmName hashAlgorithm)
        {
            return _p11.GetCSR(x500Name, pubKey, hashAlgorithm, _slot.Num, _pin);
        }

        public byte[] Signature(byte[] toSign, AsymmetricKeyParameter pubKey, System.Security.Cryptography.HashAlgorithmName hashAlgorithm)
        {
            return _p11.Signature(toSign, pubKey, hashAlgorithm, _slot.Num, _pin);
        }

        public bool Verification(byte[] hash, byte[] signature, AsymmetricKeyParameter pubKey, System.Security.Cryptography.HashAlgorithmName hashAlgorithm)
        {
            return _p11.Verify(hash, signature, pubKey, hashAlgorithm, _slot.Num, _pin);
        }

        public bool HasPrivKey(AsymmetricKeyParameter pubKey)
        {
            return _p11.IsKeyPair(pubKey, _slot.Num, _pin);
        }

        public AsymmetricKeyParameter GetPublicKey(string alias = null)
        {
            return _p11.GetPublicKey(alias, _slot.Num, _pin);
        }

        public IList<AsymmetricKeyParameter> GetAllPublicKeys()
        {
            return _p11.GetAllPublicKeys(_slot.Num, _pin);
        }

        private AsymmetricKeyParameter GetPrivateKey(String alias)
        {
            return _p11.GetPrivateKey(_slot.Num, _pin);
        }

        /// <summary>
        /// Hashed in managed code through AlgorithmUtil; neither the slot nor the PIN is used.
        /// </summary>
        public byte[] Digest(byte[] toHash, System.Security.Cryptography.HashAlgorithmName hashAlgorithm)
        {
            return AlgorithmUtil.ComputeHash(toHash, hashAlgorithm);
        }

        /// <summary>
        /// Returns null when the back end finds no slot with this number; otherwise returns a
        /// snapshot taken at the moment of the call.
        /// </summary>
        public ITokenInfo GetInfo()
        {
            Net.Pkcs11Interop.HighLevelAPI.ISlot slot = ((Pkcs11)_p11).FindSlot(_slot.Num);
            return slot == null ? null : new Token11Info(slot);
        }

        /// <summary>
        /// The header uses the cached label and slot. Certificate lines are appended only when
        /// GetCertificate with no hash returns a certificate.
        /// </summary>
        public string PrintInfo()
        {
            String rv;

            rv = string.Format("Label : {0}\nSlot :\n\tNum : {1}\n\tSerial : {2}\n", this._label, _slot.Num, _slot.Serial);
            X509Certificate x = this.GetCertificate();
            if (x != null)
            {
                rv += string.Format("\tSubject : {0}\n\tIssuer : {1}\n\tSerial : {2}", x.SubjectDN, x.IssuerDN, x.SerialNumber);
            }
            return rv;
        }

        /// <summary>
        /// Any public key that is not ECPublicKeyParameters, including a null result, is reported
        /// as RSA.
        /// </summary>
        KeyType IToken.GetKeyType()
        {
            AsymmetricKeyParameter pubKey = this.GetPublicKey();
            if (pubKey is ECPublicKeyParameters)
            {
                return KeyType.EC;
            }
            return KeyType.RSA;
        }

        private IList<Net.Pkcs11Interop.HighLevelAPI.IMechanismInfo> mechanismsInfo()
        {
            Net.Pkcs11Interop.HighLevelAPI.ISlot slot = ((Pkcs11)_p11).FindSlot(_slot.Num);
            List<Net.Pkcs11Interop.Common.CKM> mechs = slot.GetMechanismList();
            List<Net.Pkcs11Interop.HighLevelAPI.IMechanismInfo> rv = new List<Net.Pkcs11Interop.HighLevelAPI.IMechanismInfo>();
            foreach (Net.Pkcs11Interop.Common.CKM mech in mechs)
            {
                rv.Add(slot.GetMechanismInfo(mech));
            }
            return rv;
        }

    }

    /// <summary>
    /// Token fields are filled only when a token is present; otherwise they keep their defaults of
    /// null and false.
    /// </summary>
    internal class Token11Info : ITokenInfo
    {
        private ulong _slotNumber;
        private string _slotManufacturerId;
        private string _slotDescription;
        private bool _isTokenPresent;
        private string _tokenManufacturerId;
        private string _tokenModel;
        private string _tokenSerialNumber;
        private string _tokenLabel;
        private bool _isTokenInitialized;

        /// <summary>
        /// Leaves every field at its default so values can be set through the properties.
        /// </summary>
        public Token11Info()
        {
        }

        public Token11Info(Net.Pkcs11Interop.HighLevelAPI.ISlot slot)
        {
            Net.Pkcs11Interop.HighLevelAPI.ISlotInfo slotInfo = slot.GetSlotInfo();
            this._slotNumber = slotInfo.SlotId;
            this._slotDescription = slotInfo.SlotDescription;
            this._slotManufacturerId = slotInfo.ManufacturerId;
            this._isTokenPresent = slotInfo.SlotFlags.TokenPresent;
            if (this._isTokenPresent)
            {
                // Token info is read only here, because the slot flags said a token is present.
                Net.Pkcs11Interop.HighLevelAPI.ITokenInfo tokenInfo = slot.GetTokenInfo();
                this._tokenLabel = tokenInfo.Label;
                this._tokenManufacturerId = tokenInfo.ManufacturerId;
                this._tokenModel = tokenInfo.Model;
                this._tokenSerialNumber = tokenInfo.SerialNumber;
                this._isTokenInitialized = tokenInfo.TokenFlags.TokenInitialized;
            }
        }

        public ulong SlotNumber { get => _slotNumber; set => _slotNumber = value; }

        public string SlotManufacturerId { get => _slotManufacturerId; set => _slotManufacturerId = value; }

        public string SlotDescription { get => _slotDescription; set => _slotDescription = value; }

        public bool IsTokenPresent { get => _isTokenPresent; set => _isTokenPresent = value; }

        public string TokenManufacturerId { get => _tokenManufacturerId; set => _tokenManufacturerId = value; }

        public string TokenModel { get => _tokenModel; set => _tokenModel = value; }

        public string TokenSerialNumber { get => _tokenSerialNumber; set => _tokenSerialNumber = value; }

        public string TokenLabel { get => _tokenLabel; set => _tokenLabel = value; }

        public bool IsTokenInitialized { get => _isTokenInitialized; set => _isTokenInitialized = value; }

        /// <summary>
        /// Slot lines are always written; the token section is appended only when a token is
        /// present.
        /// </summary>
        public string PrintInfo()
        {
            String rv;

            rv = string.Format("Slot:\n\tNumer slotu: {0}\n\tIdentyfikator producenta: {1}\n\tOpis: {2}\n", _slotNumber, _slotManufacturerId, _slotDescription);
            if (_isTokenPresent)
            {
                rv += string.Format("\tToken:\n\t\tIdentyfikator producenta: {0}\n\t\tModel: {1}\n\t\tNumer seryjny: {2}\n\t\tEtykieta: {3}\n\t\tToken zainicjowany : {4}",
                    _tokenManufacturerId, _tokenModel, _tokenSerialNumber, _tokenLabel, _isTokenInitialized);
            }
            return rv;
        }

    }
}
