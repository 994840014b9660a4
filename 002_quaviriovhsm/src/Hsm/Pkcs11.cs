using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using log4net;

using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;
using Net.Pkcs11Interop.HighLevelAPI.Factories;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

using quavirio.vhsm.Config;
using quavirio.vhsm.Hsm.P12Registry;
using quavirio.vhsm.Util;

namespace quavirio.vhsm.Hsm
{
    /// <summary>
    /// Obsługa biblioteki PKCS#11 (Pkcs11Interop). Biblioteka jest ładowana i inicjalizowana raz na proces
    /// dla danej ścieżki; każda operacja otwiera własną sesję na slocie i loguje użytkownika PIN-em.
    /// </summary>
    internal class Pkcs11 : IPkcs11
    {
        private static ILog _log = LogManager.GetLogger("Pkcs11");

        private static readonly Dictionary<string, Pkcs11> _instances = new Dictionary<string, Pkcs11>();

        protected readonly VhsmConfig _cfg;
        protected readonly IPkcs11Library _library;

        /// <summary>
        /// Pkcs11Interop woła "libdl", której nie ma w nowszych systemach (jest libdl.so.2).
        /// </summary>
        static Pkcs11()
        {
            try
            {
                NativeLibrary.SetDllImportResolver(typeof(Pkcs11InteropFactories).Assembly, (name, assembly, path) =>
                    name == "libdl" && NativeLibrary.TryLoad("libdl.so.2", out IntPtr handle) ? handle : IntPtr.Zero);
            }
            catch (InvalidOperationException e)
            {
                _log.Debug("Resolver bibliotek Pkcs11Interop już ustawiony", e);
            }
        }

        protected Pkcs11(VhsmConfig cfg, Pkcs11InteropFactories factories)
        {
            _cfg = cfg;
            _log.Debug("Ładowanie biblioteki PKCS#11 " + cfg.Cryptoki);
            _library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, cfg.Cryptoki, AppType.MultiThreaded);
        }

        /// <summary>
        /// Jedna instancja na bibliotekę (drugie C_Initialize w procesie się nie powiedzie).
        /// </summary>
        protected static IPkcs11 GetInstance(VhsmConfig cfg, Func<Pkcs11> create)
        {
            lock (_instances)
            {
                if (!_instances.TryGetValue(cfg.Cryptoki, out Pkcs11 p11))
                {
                    p11 = create();
                    _instances[cfg.Cryptoki] = p11;
                }
                return p11;
            }
        }

        #region sloty

        /// <summary>
        /// Slot o podanym numerze z tokenem, lub null
        /// </summary>
        public ISlot FindSlot(ulong slot)
        {
            return _library.GetSlotList(SlotsType.WithTokenPresent).FirstOrDefault(s => s.SlotId == slot);
        }

        private IEnumerable<ISlot> initializedSlots()
        {
            return _library.GetSlotList(SlotsType.WithTokenPresent).Where(s => tokenInfo(s)?.TokenFlags.TokenInitialized == true);
        }

        /// <summary>
        /// Informacja o tokenie lub null, gdy biblioteka jej nie poda (np. token usunięty poza procesem).
        /// </summary>
        private static Net.Pkcs11Interop.HighLevelAPI.ITokenInfo tokenInfo(ISlot slot)
        {
            try
            {
                return slot.GetTokenInfo();
            }
            catch (Pkcs11Exception e)
            {
                _log.Debug("Brak informacji o tokenie w slocie " + slot.SlotId, e);
                return null;
            }
        }

        public virtual Slot11 CreateSlot(ulong slot, string label, string pin, string sopin)
        {
            // Slot o podanym numerze, jeżeli jego token nie jest zainicjowany, inaczej pierwszy wolny
            ISlot free = FindSlot(slot);
            if (free == null || tokenInfo(free)?.TokenFlags.TokenInitialized != false)
            {
                free = _library.GetSlotList(SlotsType.WithTokenPresent).FirstOrDefault(s => tokenInfo(s)?.TokenFlags.TokenInitialized == false);
            }
            if (free == null)
            {
                throw new ArgumentException("Brak wolnego slotu na token " + label);
            }
            free.InitToken(sopin, label);
            using (ISession session = free.OpenSession(SessionType.ReadWrite))
            {
                session.Login(CKU.CKU_SO, sopin);
                session.InitPin(pin);
                session.Logout();
            }
            // Biblioteka może nadać tokenowi nowy numer slotu (SoftHSM2), stąd szukanie po etykiecie
            return GetSlot(label);
        }

        /// <summary>
        /// PKCS#11 nie ma usuwania tokena: obsługują to klasy bibliotek.
        /// </summary>
        public virtual void DeleteSlot(ulong slot)
        {
            throw new NotSupportedException("Biblioteka PKCS#11 nie pozwala usunąć tokena ze slotu " + slot);
        }

        public void PrintLibInfo(int limit)
        {
            ILibraryInfo info = _library.GetInfo();
            _log.Info($"Biblioteka {_cfg.Cryptoki}: {info.ManufacturerId} {info.LibraryDescription} {info.LibraryVersion}");
            foreach (Slot11 slot in GetSlots().Take(limit))
            {
                _log.Info(slot.ToString());
            }
        }

        public IList<IToken> GetTokens(int limit)
        {
            return initializedSlots().Take(limit).Select(s => (IToken)new Token11(this, s.SlotId, null)).ToList();
        }

        public IList<IToken> GetTokens(byte[] certHash)
        {
            return initializedSlots().Where(s => GetCert(certHash, s.SlotId, null) != null)
                .Select(s => (IToken)new Token11(this, s.SlotId, null)).ToList();
        }

        public Slot11 GetSlot(string label)
        {
            ISlot slot = initializedSlots().FirstOrDefault(s => string.Equals(tokenInfo(s).Label, label));
            return slot == null ? null : new Slot11(slot);
        }

        public Slot11 GetSlot(ulong slot)
        {
            ISlot s = FindSlot(slot);
            return s == null ? null : new Slot11(s);
        }

        public IList<Slot11> GetSlots()
        {
            return initializedSlots().Select(s => new Slot11(s)).ToList();
        }

        public IToken GetToken(ulong slot, string upin)
        {
            return new Token11(this, slot, upin);
        }

        public IToken GetToken(string label, string upin)
        {
            return GetSlot(label) == null ? null : new Token11(this, label, upin);
        }

        #endregion

        #region sesje i obiekty

        protected T withSession<T>(ulong slotNum, string pin, Func<ISession, T> work)
        {
            ISlot slot = FindSlot(slotNum);
            if (slot == null)
            {
                throw new ArgumentException("Nie znaleziono slotu " + slotNum);
            }
            using (ISession session = slot.OpenSession(SessionType.ReadWrite))
            {
                if (pin == null)
                {
                    return work(session);
                }
                try
                {
                    session.Login(CKU.CKU_USER, pin);
                }
                catch (Pkcs11Exception e) when (e.RV == CKR.CKR_USER_ALREADY_LOGGED_IN)
                {
                }
                try
                {
                    return work(session);
                }
                finally
                {
                    session.Logout();
                }
            }
        }

        private static List<IObjectAttribute> template(ISession session, CKO cko, byte[] id = null)
        {
            List<IObjectAttribute> t = new List<IObjectAttribute> { session.Factories.ObjectAttributeFactory.Create(CKA.CKA_CLASS, cko) };
            if (id != null)
            {
                t.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_ID, id));
            }
            return t;
        }

        private static byte[] attr(ISession session, IObjectHandle handle, CKA cka)
        {
            return session.GetAttributeValue(handle, new List<CKA> { cka })[0].GetValueAsByteArray();
        }

        private static IList<X509Certificate> certificates(ISession session)
        {
            X509CertificateParser parser = new X509CertificateParser();
            return session.FindAllObjects(template(session, CKO.CKO_CERTIFICATE))
                .Select(h => parser.ReadCertificate(attr(session, h, CKA.CKA_VALUE))).ToList();
        }

        private static AsymmetricKeyParameter publicKey(ISession session, IObjectHandle handle)
        {
            ulong keyType = session.GetAttributeValue(handle, new List<CKA> { CKA.CKA_KEY_TYPE })[0].GetValueAsUlong();
            if (keyType == (ulong)CKK.CKK_EC)
            {
                DerObjectIdentifier oid = (DerObjectIdentifier)Asn1Object.FromByteArray(attr(session, handle, CKA.CKA_EC_PARAMS));
                X9ECParameters curve = ECNamedCurveTable.GetByOid(oid);
                byte[] point = Asn1OctetString.GetInstance(attr(session, handle, CKA.CKA_EC_POINT)).GetOctets();
                return new ECPublicKeyParameters("EC", curve.Curve.DecodePoint(point), oid);
            }
            return new RsaKeyParameters(false, new BigInteger(1, attr(session, handle, CKA.CKA_MODULUS)),
                new BigInteger(1, attr(session, handle, CKA.CKA_PUBLIC_EXPONENT)));
        }

        /// <summary>
        /// Klucz prywatny pasujący (CKA_ID) do klucza publicznego; bez klucza publicznego lub przy
        /// ONLY_ONE_KEY_ON_SLOT pierwszy klucz prywatny na tokenie.
        /// </summary>
        private static IObjectHandle privateKey(ISession session, AsymmetricKeyParameter pubKey)
        {
            List<IObjectHandle> keys = null;
            if (pubKey != null && !IToken.ONLY_ONE_KEY_ON_SLOT)
            {
                keys = session.FindAllObjects(template(session, CKO.CKO_PRIVATE_KEY, Pkcs11AttrsHelper.KeyId(pubKey)));
            }
            if (keys == null || keys.Count == 0)
            {
                keys = session.FindAllObjects(template(session, CKO.CKO_PRIVATE_KEY));
            }
            if (keys.Count == 0)
            {
                throw new ArgumentException("Brak klucza prywatnego na tokenie");
            }
            return keys[0];
        }

        #endregion

        #region certyfikaty

        public void AddCert(X509Certificate cert, string alias, ulong slot, string userPin)
        {
            withSession(slot, userPin, session =>
            {
                IObjectAttributeFactory f = session.Factories.ObjectAttributeFactory;
                List<IObjectAttribute> t = template(session, CKO.CKO_CERTIFICATE, Pkcs11AttrsHelper.KeyId(cert.GetPublicKey()));
                t.Add(f.Create(CKA.CKA_CERTIFICATE_TYPE, CKC.CKC_X_509));
                t.Add(f.Create(CKA.CKA_TOKEN, true));
                t.Add(f.Create(CKA.CKA_PRIVATE, false));
                t.Add(f.Create(CKA.CKA_LABEL, alias ?? cert.SubjectDN.ToString()));
                t.Add(f.Create(CKA.CKA_SUBJECT, cert.SubjectDN.GetDerEncoded()));
                t.Add(f.Create(CKA.CKA_ISSUER, cert.IssuerDN.GetDerEncoded()));
                t.Add(f.Create(CKA.CKA_SERIAL_NUMBER, new DerInteger(cert.SerialNumber).GetDerEncoded()));
                t.Add(f.Create(CKA.CKA_VALUE, cert.GetEncoded()));
                return session.CreateObject(t);
            });
        }

        public void AddChain(IList<X509Certificate> certs, string alias, ulong slot, string userPin)
        {
            foreach (X509Certificate cert in certs)
            {
                if (GetCert(AlgorithmUtil.ComputeHash(cert.GetEncoded(), HashAlgorithmName.SHA256), slot, userPin) == null)
                {
                    AddCert(cert, alias, slot, userPin);
                }
            }
        }

        public IList<X509Certificate> GetAllCertificates(ulong slot, string userPin)
        {
            return withSession(slot, userPin, certificates);
        }

        /// <summary>
        /// Bez skrótu pierwszy certyfikat łańcucha (liść); skrót liczony z całego certyfikatu (DER).
        /// </summary>
        public X509Certificate GetCert(byte[] hash, ulong slot, string userPin)
        {
            IList<X509Certificate> certs = Certs.Sort(GetAllCertificates(slot, userPin));
            if (hash == null)
            {
                return certs.Count > 0 ? certs[0] : null;
            }
            HashAlgorithmName algorithm = AlgorithmUtil.DetectHashAlgorithmName(hash);
            return certs.FirstOrDefault(c => AlgorithmUtil.ComputeHash(c.GetEncoded(), algorithm).SequenceEqual(hash));
        }

        public X509Certificate GetCert(X509Name subject, ulong slot, string userPin)
        {
            return GetAllCertificates(slot, userPin).FirstOrDefault(c => c.SubjectDN.Equivalent(subject));
        }

        public IList<X509Certificate> GetCerts(X509Name subject, BigInteger serial, X509Name issuer, ulong slot, string userPin)
        {
            HsmCertificateSelector selector = new HsmCertificateSelector
            {
                Subject = subject,
                SerialNumber = serial,
                Issuer = issuer
            };
            return selector.FindMatchCerts(GetAllCertificates(slot, userPin));
        }

        /// <summary>
        /// Certyfikaty z kluczem prywatnym o tym samym CKA_ID (przy ONLY_ONE_KEY_ON_SLOT wystarczy dowolny klucz);
        /// przeterminowane tylko gdy outdated.
        /// </summary>
        public IList<X509Certificate> GetCertsWithPrvKey(bool outdated, ulong slot, string pin)
        {
            return withSession(slot, pin, session =>
            {
                X509CertificateParser parser = new X509CertificateParser();
                List<X509Certificate> rv = new List<X509Certificate>();
                bool anyKey = session.FindAllObjects(template(session, CKO.CKO_PRIVATE_KEY)).Count > 0;
                foreach (IObjectHandle h in session.FindAllObjects(template(session, CKO.CKO_CERTIFICATE)))
                {
                    X509Certificate cert = parser.ReadCertificate(attr(session, h, CKA.CKA_VALUE));
                    bool hasKey = IToken.ONLY_ONE_KEY_ON_SLOT
                        ? anyKey
                        : session.FindAllObjects(template(session, CKO.CKO_PRIVATE_KEY, attr(session, h, CKA.CKA_ID))).Count > 0;
                    if (hasKey && (outdated || !Certs.IsOutDated(cert)))
                    {
                        rv.Add(cert);
                    }
                }
                return (IList<X509Certificate>)rv;
            });
        }

        /// <summary>
        /// Łańcuch od podanego certyfikatu (bez niego: od liścia) w górę do korzenia.
        /// </summary>
        public IList<X509Certificate> GetChain(X509Certificate cert, ulong slot, string userPin)
        {
            List<X509Certificate> all = (List<X509Certificate>)Certs.Sort(new List<X509Certificate>(GetAllCertificates(slot, userPin)));
            if (cert == null)
            {
                return all;
            }
            int index = all.FindIndex(c => c.Equals(cert));
            return index < 0 ? new List<X509Certificate> { cert } : all.GetRange(index, all.Count - index);
        }

        #endregion

        #region klucze

        public bool IsKeyPair(AsymmetricKeyParameter pubKey, ulong slotNum, string userPin)
        {
            return withSession(slotNum, userPin, session =>
                session.FindAllObjects(template(session, CKO.CKO_PRIVATE_KEY, Pkcs11AttrsHelper.KeyId(pubKey))).Count > 0);
        }

        public AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, string alias, ulong slotNum, string userPin)
        {
            return withSession(slotNum, userPin, session =>
            {
                IObjectAttributeFactory f = session.Factories.ObjectAttributeFactory;
                string label = alias ?? GetSlot(slotNum)?.Label;
                List<IObjectAttribute> pubTemplate = new List<IObjectAttribute>
                {
                    f.Create(CKA.CKA_TOKEN, true),
                    f.Create(CKA.CKA_PRIVATE, false),
                    f.Create(CKA.CKA_LABEL, label),
                    f.Create(CKA.CKA_VERIFY, true),
                };
                List<IObjectAttribute> prvTemplate = new List<IObjectAttribute>
                {
                    f.Create(CKA.CKA_TOKEN, true),
                    f.Create(CKA.CKA_PRIVATE, true),
                    f.Create(CKA.CKA_SENSITIVE, true),
                    f.Create(CKA.CKA_EXTRACTABLE, false),
                    f.Create(CKA.CKA_LABEL, label),
                    f.Create(CKA.CKA_SIGN, true),
                };
                CKM mechanism;
                if (keyType == KeyType.EC)
                {
                    mechanism = CKM.CKM_EC_KEY_PAIR_GEN;
                    pubTemplate.Add(f.Create(CKA.CKA_EC_PARAMS, ecKeyLenToId(keyLen).GetDerEncoded()));
                }
                else
                {
                    mechanism = CKM.CKM_RSA_PKCS_KEY_PAIR_GEN;
                    pubTemplate.Add(f.Create(CKA.CKA_MODULUS_BITS, (ulong)keyLen));
                    pubTemplate.Add(f.Create(CKA.CKA_PUBLIC_EXPONENT, new byte[] { 0x01, 0x00, 0x01 }));
                }
                session.GenerateKeyPair(session.Factories.MechanismFactory.Create(mechanism), pubTemplate, prvTemplate,
                    out IObjectHandle pubHandle, out IObjectHandle prvHandle);
                AsymmetricKeyParameter pub = publicKey(session, pubHandle);
                // CKA_ID łączy klucze z certyfikatem dodanym później
                List<IObjectAttribute> id = new List<IObjectAttribute> { f.Create(CKA.CKA_ID, Pkcs11AttrsHelper.KeyId(pub)) };
                session.SetAttributeValue(pubHandle, id);
                session.SetAttributeValue(prvHandle, id);
                keyGenerated(session, prvHandle);
                return pub;
            });
        }

        /// <summary>
        /// Wywoływane po wygenerowaniu pary kluczy, w tej samej sesji.
        /// </summary>
        protected virtual void keyGenerated(ISession session, IObjectHandle privateKey)
        {
        }

        /// <summary>
        /// Wywoływane przed podpisem kluczem prywatnym, w tej samej sesji.
        /// </summary>
        protected virtual void beforeSignature(ISession session, IObjectHandle privateKey)
        {
        }

        private static DerObjectIdentifier ecKeyLenToId(KeyLen keyLen)
        {
            switch (keyLen)
            {
                case KeyLen.EC_384: return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP384r1;
                case KeyLen.EC_521: return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP521r1;
                default: return Org.BouncyCastle.Asn1.Sec.SecObjectIdentifiers.SecP224r1;
            }
        }

        public AsymmetricKeyParameter GetPublicKey(string alias, ulong slot, string userPin)
        {
            AsymmetricKeyParameter key = withSession(slot, userPin, session =>
            {
                List<IObjectAttribute> t = template(session, CKO.CKO_PUBLIC_KEY);
                if (alias != null)
                {
                    t.Add(session.Factories.ObjectAttributeFactory.Create(CKA.CKA_LABEL, alias));
                }
                List<IObjectHandle> keys = session.FindAllObjects(t);
                return keys.Count > 0 ? publicKey(session, keys[0]) : null;
            });
            // bez obiektu klucza publicznego: klucz z certyfikatu
            return key ?? GetCert((byte[])null, slot, userPin)?.GetPublicKey();
        }

        public IList<AsymmetricKeyParameter> GetAllPublicKeys(ulong slot, string userPin)
        {
            return withSession(slot, userPin, session =>
                (IList<AsymmetricKeyParameter>)session.FindAllObjects(template(session, CKO.CKO_PUBLIC_KEY)).Select(h => publicKey(session, h)).ToList());
        }

        /// <summary>
        /// Klucz prywatny jest nieeksportowalny: zwracany jest tylko jego identyfikator (CKA_ID).
        /// </summary>
        public AsymmetricKeyParameter GetPrivateKey(ulong slot, string userPin)
        {
            return withSession(slot, userPin, session => new PrivateKeyHandle(attr(session, privateKey(session, null), CKA.CKA_ID)));
        }

        public int GetPrivKeysNumber(ulong slot, string userPin)
        {
            return withSession(slot, userPin, session => session.FindAllObjects(template(session, CKO.CKO_PRIVATE_KEY)).Count);
        }

        public string GetAlias(string label)
        {
            return label;
        }

        public string Address()
        {
            return _cfg.Cryptoki;
        }

        #endregion

        #region podpis

        public Pkcs10CertificationRequest GetCSR(string x500Name, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithmName, ulong slotNum, string userPin)
        {
            var request = new Pkcs10CertificationRequestDelaySigned(Pkcs11AttrsHelper.SignatureAlgorithm(pubKey, hashAlgorithmName),
                new X509Name(x500Name), pubKey, null);
            request.SignRequest(Signature(request.GetDataToSign(), pubKey, hashAlgorithmName, slotNum, userPin));
            return request;
        }

        /// <summary>
        /// RSA: CKM_SHAxxx_RSA_PKCS lub _PSS wg IToken.RSA_SIGNATURE_PADDING. EC: skrót liczony lokalnie,
        /// CKM_ECDSA, wynik r||s zamieniany na DER.
        /// </summary>
        public byte[] Signature(byte[] toSign, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm, ulong slotNum, string upin)
        {
            return withSession(slotNum, upin, session =>
            {
                IObjectHandle key = privateKey(session, pubKey);
                ulong keyType = session.GetAttributeValue(key, new List<CKA> { CKA.CKA_KEY_TYPE })[0].GetValueAsUlong();
                beforeSignature(session, key);
                IMechanismFactory mf = session.Factories.MechanismFactory;
                if (keyType == (ulong)CKK.CKK_EC)
                {
                    byte[] raw = session.Sign(mf.Create(CKM.CKM_ECDSA), key, AlgorithmUtil.ComputeHash(toSign, hashAlgorithm));
                    int half = raw.Length / 2;
                    return new DerSequence(
                        new DerInteger(new BigInteger(1, raw, 0, half)),
                        new DerInteger(new BigInteger(1, raw, half, half))).GetDerEncoded();
                }
                if (IToken.RSA_SIGNATURE_PADDING == RSASignaturePadding.Pss)
                {
                    (CKM mech, CKM hash, CKG mgf) = pssMechanism(hashAlgorithm);
                    var pss = session.Factories.MechanismParamsFactory.CreateCkRsaPkcsPssParams((ulong)hash, (ulong)mgf, (ulong)AlgorithmUtil.HashLen(hashAlgorithm));
                    return session.Sign(mf.Create(mech, pss), key, toSign);
                }
                return session.Sign(mf.Create(rsaMechanism(hashAlgorithm)), key, toSign);
            });
        }

        private static CKM rsaMechanism(HashAlgorithmName h)
        {
            if (h == HashAlgorithmName.SHA1) return CKM.CKM_SHA1_RSA_PKCS;
            if (h == HashAlgorithmName.SHA384) return CKM.CKM_SHA384_RSA_PKCS;
            if (h == HashAlgorithmName.SHA512) return CKM.CKM_SHA512_RSA_PKCS;
            return CKM.CKM_SHA256_RSA_PKCS;
        }

        private static (CKM, CKM, CKG) pssMechanism(HashAlgorithmName h)
        {
            if (h == HashAlgorithmName.SHA1) return (CKM.CKM_SHA1_RSA_PKCS_PSS, CKM.CKM_SHA_1, CKG.CKG_MGF1_SHA1);
            if (h == HashAlgorithmName.SHA384) return (CKM.CKM_SHA384_RSA_PKCS_PSS, CKM.CKM_SHA384, CKG.CKG_MGF1_SHA384);
            if (h == HashAlgorithmName.SHA512) return (CKM.CKM_SHA512_RSA_PKCS_PSS, CKM.CKM_SHA512, CKG.CKG_MGF1_SHA512);
            return (CKM.CKM_SHA256_RSA_PKCS_PSS, CKM.CKM_SHA256, CKG.CKG_MGF1_SHA256);
        }

        /// <summary>
        /// Weryfikacja lokalna kluczem publicznym (bez niego: kluczem z tokena).
        /// </summary>
        public bool Verify(byte[] hash, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm, ulong slotNum, string upin)
        {
            AsymmetricKeyParameter key = pubKey ?? GetPublicKey(null, slotNum, upin);
            ISigner signer = SignerUtilities.GetSigner(Pkcs11AttrsHelper.SignatureAlgorithm(key, hashAlgorithm));
            signer.Init(false, key);
            signer.BlockUpdate(hash, 0, hash.Length);
            return signer.VerifySignature(signature);
        }

        #endregion

        /// <summary>
        /// Uchwyt klucza prywatnego na tokenie (CKA_ID), bez jego parametrów.
        /// </summary>
        internal class PrivateKeyHandle : AsymmetricKeyParameter
        {
            public byte[] Id { get; }

            public PrivateKeyHandle(byte[] id) : base(true)
            {
                Id = id;
            }
        }
    }
}
