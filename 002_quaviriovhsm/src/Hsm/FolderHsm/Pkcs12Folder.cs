using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using quavirio.vhsm.Config;
using quavirio.vhsm.Hsm.P12Registry;
using quavirio.vhsm.Util;
using log4net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace quavirio.vhsm.Hsm.FolderHsm
{
    /// <summary>
    /// Klasa do obsługi HSMa sproszonego do katalogów oraz plików :)
    /// </summary>
    internal class Pkcs12Folder : IPkcs11
    {

        private static ILog _log = LogManager.GetLogger("Pkcs12Folder");

        private const string ALIAS = "Alias";
        private string _tokensPlace;
        private const string LABEL_EXT = ".label";
        private const string P12_EXT = ".p12";
        private const string KEY_EXT = ".keypair";
        private const string CERT_EXT = ".cert";

        /// <summary>
        /// Process-wide flag shared by every instance, so the config file is rewritten at most once
        /// per process even if several instances resolve a relative token directory.
        /// </summary>
        private static bool MODIFIED = false;

        /// <summary>
        /// Metofa tworząca nową instancję klasy. 
        /// </summary>
        /// <param name="config">Ściężka do pliku konfiguracji. Podstawowa wartość to 'xml/p12repo.json'.</param>
        /// <returns>Bieżąca instancja.</returns>
        public static IPkcs11 GetInstance(string config)
        {
            VhsmConfig cfg = VhsmConfig.LoadConfig(config);
            _log.Debug($"Pobranie konfiguracji : {config}. Plik istnije : {File.Exists(config)}");
            return new Pkcs12Folder(cfg);
        }

        /// <summary>
        /// Metoda tworząca instancję klasy.
        /// </summary>
        /// <param name="cfg">Obiekt konfiguracji.</param>
        private Pkcs12Folder(VhsmConfig cfg)
        {
            _tokensPlace = hsmConfigProperties(Dirs.Combine(cfg.Config));
            _log.Debug($"Położnenie tokenów : {_tokensPlace}. Czy katalog istnije {Directory.Exists(_tokensPlace)}");
        }

        /// <summary>
        /// Metoda wczytująca plik konfiguracji typu Java Properties.
        /// </summary>
        /// <param name="path2config">Ścieżka do pliku konfiguracji.</param>
        /// <returns>Ścieżka do katalogu głównego z tokenami.</returns>
        private string hsmConfigProperties(string path2config)
        {
            bool modified = false;
            JavaProperties jp = new JavaProperties();
            _log.Debug($"Pobieranie konfiguracji HSM : {path2config}");
            // If the given path is missing, the built-in default location is loaded instead.
            // LoadProperties then runs on whichever path is left.
            if (!File.Exists(path2config))
            {
                path2config = Dirs.Combine("HSMy", "p12folder", "p12folder.conf");
                _log.Debug($"Korekta położenia konfiguracji HSMa : {path2config}");
            }
            jp.LoadProperties(path2config);
            string tokenDir = jp.GetProperty("directories.tokendir");
            string expandTokensDir = Dirs.GetFullPath(tokenDir);
            // A token directory that does not exist is created. If the configured value is already
            // a full path it is created as is. Otherwise it is taken relative to the folder
            // holding the config file, not the working directory. For example, "tokens" beside
            // "HSMy/p12folder/p12folder.conf" becomes "HSMy/p12folder/tokens".
            if (!Directory.Exists(tokenDir))
            {
                if (string.Equals(tokenDir, expandTokensDir))
                {
                    Directory.CreateDirectory(expandTokensDir);
                }
                else
                {
                    expandTokensDir = Dirs.Combine(Dirs.GetDirectoryName(path2config), tokenDir);
                    if (!Directory.Exists(expandTokensDir))
                    {
                        Directory.CreateDirectory(expandTokensDir);
                    }
                    modified = true;
                }
            }
            // The properties file is rewritten only when the token directory had to be resolved
            // against the config file's folder. The stored value is then the expanded path, so
            // later loads take the first branch.
            if (modified && !Pkcs12Folder.MODIFIED)
            {
                // Up to ten attempts with a five-second pause between them, to ride out a config
                // file that another process briefly holds open. After the tenth failure the method
                // carries on without having written the file.
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        jp.SetProperty("directories.tokendir", expandTokensDir);
                        // Before rewriting, the current file is kept as "<config>.bak". An earlier
                        // backup is moved one step further to "<config>.bak.1", replacing any
                        // older one there, so at most two previous versions survive.
                        string backup = path2config + ".bak";
                        if (File.Exists(backup))
                        {
                            string dupli = backup + ".1";
                            if (File.Exists(dupli))
                            {
                                File.Delete(dupli);
                            }
                            File.Move(backup, dupli);
                            File.Delete(backup);
                        }
                        // The original must be moved away before WriteProperties, because
                        // WriteProperties creates the file at the original path.
                        File.Move(path2config, backup);
                        jp.WriteProperties(path2config);
                    }
                    catch
                    {
                        Task.Delay(5000).Wait();
                        continue;
                    }
                    break;
                }
                // Set even when all ten attempts failed, so no later instance in this process
                // retries the rewrite.
                Pkcs12Folder.MODIFIED = true;
            }
            return expandTokensDir;
        }

        /// <summary>
        /// Metoda przeksztalca numer slotu na sciezke w rejestrze p12.
        /// </summary>
        /// <param name="slot">Numer slotu.</param>
        /// <param name="label">Etykieta tokena.</param>
        /// <param name="ext">Epozannie pliku jeżeli null to oznacza, katalog na tokena.</param>
        /// <returns>Ścieżka w rejestrze p12.</returns>
        public string Token2Link(ulong slot, string label, string ext = null)
        {
            // A missing leading dot is added, so "p12" and ".p12" both give
            // "<root>/<slot>/<label>.p12". With a null ext the result is the path to the label
            // itself, with no extension.
            if (ext != null)
            {
                if (!ext.StartsWith("."))
                {
                    ext = "." + ext;
                }
                return Dirs.Combine(_tokensPlace, slot.ToString(), label + ext);
            }
            return Dirs.Combine(_tokensPlace, slot.ToString(), label);
        }
        public string Slot2Link(ulong slot)
        {
            _log.Debug($"Położenie tokenów {_tokensPlace}, oznaczenie slotu {slot}");
            return Dirs.Combine(_tokensPlace, slot.ToString());
        }

        /// <summary>
        /// Metoda zwraca nazwę tokena na danym slocie.
        /// </summary>
        /// <param name="slot">Oznaczenie slotu.</param>
        /// <returns>Nazwa tokena.</returns>
        public string Label(ulong slot)
        {
            string slotPath = Slot2Link(slot);
            _log.Debug($"Ścieżka do slotu {slot} : {slotPath}, czy katalog istnieje {File.Exists(slotPath)}");
            // The token name is the file name of the first "*.label" file, not its contents. A
            // slot folder with no such file yields null.
            string[] labels = Directory.GetFiles(slotPath, "*" + LABEL_EXT);
            return (labels.Length > 0) ? Dirs.GetFileNameWithoutExtension(labels[0]) : null;
        }

        /// <summary>
        /// Metoda zwraca ścieżkę do pliku zawierającego store P12.
        /// </summary>
        /// <param name="slot">Numer slotu</param>
        /// <returns>Ścieżka do P12.</returns>
        public string P12Place(ulong slot)
        {
            string slotPath = Slot2Link(slot);
            if (!Directory.Exists(slotPath))
            {
                _log.Warn($"Nie istniej katalog {slotPath}");
                // A missing slot folder throws, while an existing slot with no .p12 file returns
                // null. Callers must handle both outcomes.
                throw new ArgumentOutOfRangeException($"Slot o numerze {slot} nie istnije");
            }
            string[] store_path = Directory.GetFiles(slotPath, "*" + P12_EXT);
            return (store_path.Length > 0) ? store_path[0] : null;
        }
        public string P12Place(string label)
        {
            return P12Place(FindSlot(label));
        }

        /// <summary>
        /// Metoda zwraca ścieżkę do pliku zawierającego klucze kryptograficzne powiazane z danym tokenem.
        /// </summary>
        /// <param name="slot">Numer slotu.</param>
        /// <returns>Ścieżka do pliku z kluczami kryptograficznymi.</returns>
        public string KeyPairPlace(ulong slot)
        {
            string slotPlace = Slot2Link(slot);
            string[] kay_filesr = Directory.GetFiles(slotPlace, $"*{KEY_EXT}");
            return (kay_filesr.Length > 0) ? kay_filesr[0] : null;
        }

        /// <summary>
        /// Metoda wyszukaj pierwszy wolny slot o zadanym oznaczeniu.
        /// </summary>
        /// <param name="label">Etykieta.</param>
        /// <returns>Numer slotu.</returns>
        public ulong FindSlot(string label)
        {
            // Every subfolder of the token root must be named with a decimal slot number, because
            // ulong.Parse throws on any other name here. This lookup has no catch, unlike
            // GetToken(string, string).
            string[] dirs = Directory.GetDirectories(_tokensPlace);
            foreach (string dir in dirs)
            {
                ulong num = ulong.Parse(Dirs.GetLastPartDirectory(dir));
                string lbl = Label(num);
                if (string.Equals(label, lbl))
                {
                    return num;
                }
            }
            // ulong.MaxValue is the "not found" marker. Passing it on to P12Place makes P12Place
            // throw, because no folder of that name exists.
            return ulong.MaxValue;
        }

        /// <summary>
        /// Metoda ładuje magazyn certyfikatów PKCS12 z pliku lub z pendrajwa.
        /// </summary>
        /// <param name="slot">Numer slotu z magazynem certyfikatów.</param>
        /// <param name="label">Etykieta tokena.</param>
        /// <param name="upin">Numer PIN posiadacza certyfikatu.</param>
        /// <returns>Załadowany magazyn certyfikatów.</returns>
        public Pkcs12Store LoadPkcs12Store(ulong slot, string label, string upin)
        {
            // Every failure, including a wrong PIN, a missing slot or a corrupt file, is logged
            // and turned into null. A missing store file or a null PIN also returns null, without
            // logging.
            Pkcs12Store storeEmp = new Pkcs12StoreBuilder().Build();
            try
            {
                string store_path = P12Place(slot);
                if (store_path == null || upin == null)
                {
                    return null;
                }
                FileStream fs = File.OpenRead(store_path);
                storeEmp.Load(fs, upin.ToCharArray());
                fs.Close();
                return storeEmp;
            }
            catch (Exception e)
            {
                _log.Error($"Nie ma tokena na slocie: {slot}, label:{label}",e);
                return null;
            }
        }

        /// <summary>
        /// Metoda generuj slot do obsługi HSM na karcie.
        /// Slot jak dotąd to katalog w katalogu glównym tokenów. 
        /// Słot to numer slotu, a katalog trzyma rożnego rodzaju biżuterie kryptografczne na potrzeby vhsm, jak: label, p12repo, kaye, certy.
        /// </summary>
        /// <param name="slot">numer slotu na którym umieścić nowy token/slot.</param>
        /// <param name="label">etykieta tokena/slotu.</param>
        /// <param name="pin">numer PIN-u (autoryzacja) dla danego slotu. Pin ten oznacza hasło szyfrujące fiolki p12. Wymagane przy wkładaniu certyfikatu i prywatnego klucza.</param>
        /// <param name="sopin">numer PIN-u (autoryzacja) dla danego dla administratora slotu. Wymagane przy odczycie prywatnego klucza i podpisywaniu certyfikatu.</param>
        public Slot11 CreateSlot(ulong slot, string label, string pin, string sopin = null)
        {
            string slotPath = Slot2Link(slot);
            // An existing slot folder is left untouched, and its existing label wins over the one
            // passed in. The returned Slot11 always carries the label read back from disk.
            if (!Directory.Exists(slotPath))
            {
                Directory.CreateDirectory(slotPath);
                string tokenLabel = Token2Link(slot, label, LABEL_EXT);
                File.WriteAllText(tokenLabel, label);
            }
            else
            {
                _log.Info($"Slot o nazwie {slot} już istnieje");
            }
            Slot11 slot11 = new Slot11 {
                Num = slot,
                Label = Label(slot)
            };
            return slot11;
        }

        /// <summary>
        /// Metoda usunie slot o zadanym numerze.
        /// </summary>
        /// <param name="slot">Numer slotu do usunięcia.</param>
        public void DeleteSlot(ulong slot)
        {
            string slotPath = Slot2Link(slot);
            if (Directory.Exists(slotPath))
            {
                // The delete is recursive and removes the slot's keys, certificates and PKCS#12
                // file together.
                Directory.Delete(slotPath, true);
            }
            else
            {
                _log.Info($"Nie ma takiego slotu {slot}. Nic nie skasowano");
            }
        }

        /// <summary>
        /// Metoda wypisująca zawartość magazynu tokenów. 
        /// </summary>
        /// <param name="limit">Ograniczenie maksymalnej liczby prezentowanych tokenów.</param>
        public void PrintLibInfo(int limit = 100)
        {
            _log.Info($"HSM typu folder : {_tokensPlace}");
            string[] files = Directory.GetDirectories(_tokensPlace);
            // At most the given number of slot folders is logged, in the order the file system
            // returns them.
            for (int i = 0; i < files.Length && i < limit; i++)
            {
                _log.Info(files[i]);
            }
        }

        /// <summary>
        /// Metoda dodaje certyfikat do store PKCS12 (p12) na danym slocie.
        /// </summary>
        /// <param name="cert">Dodawany certyfikat.</param>
        /// <param name="alias">Atrybut etykiety.</param>
        /// <param name="slot">Miejsce w storze (slot) na certyfikat.</param>
        /// <param name="userPin">Numer PIN posiadacza certyfikatu.</param>
        public void AddCert(X509Certificate cert, string alias, ulong slot, string userPin)
        {
            // Certificates are stored one per file, named by the SHA-256 of their DER encoding.
            // Adding the same certificate again overwrites its own file, so duplicates collapse
            // into one. The alias and PIN are not used for file storage.
            string fileName = AlgorithmUtil.Sha256(cert.GetEncoded())+ CERT_EXT;
            string certPath = Dirs.Combine(Slot2Link(slot), fileName);
            if (File.Exists(certPath))
            {
                File.Delete(certPath);
            }
            byte[] pem = Certs.ToPem(cert);
            File.WriteAllBytes(certPath, pem);
        }

        public void AddChain(IList<X509Certificate> certs, string alias, ulong slot, string userPin)
        {
            foreach(X509Certificate cert in certs)
            {
                AddCert(cert, alias, slot, userPin);
            }
        }

        /// <summary>
        /// Metoda zwraca certyfikat posiadacza dla danego slota/tokena/store PKCS12 (p12).
        /// </summary>
        /// <param name="hash">Hasz na podstawie którego można się dostać do certyfikatu. Domyślnie SHA256(posiadacza).
        /// Null oznacza dowolny certyfikat.</param>
        /// <param name="slot">Slot/miejsce w storze (slot) gdzie poszukiwać certyfikatu.</param>
        /// <param name="userPin">Numer PIN dla danego slota.</param>
        /// <returns>Certyfikat.</returns>
        public X509Certificate GetCert(byte[] hash, ulong slot, string userPin)
        {
            IList<X509Certificate> certs = GetAllCertificates(slot, userPin);
            // The certificates are sorted first, so with a null hash the first certificate in
            // Certs.Sort order is returned.
            Certs.Sort(certs);
            if (hash == null)
            {
                return (certs != null && certs.Count > 0) ? certs[0] : null;
            }
            // The hash algorithm is inferred from the hash itself, and each certificate's DER
            // encoding is hashed the same way to compare. A certificate is matched by hashing the
            // whole certificate, not by its subject.
            HashAlgorithmName algorithm = AlgorithmUtil.DetectHashAlgorithmName(hash);
            foreach (X509Certificate cert in certs)
            {
                byte[] otherHash = AlgorithmUtil.ComputeHash(cert.GetEncoded(), algorithm);
                if (otherHash.SequenceEqual(hash))
                {
                    return cert;
                }
            }
            return null;
        }

        /// <summary>
        /// Metoda zwraca certyfikaty dla danego posiadacza.
        /// </summary>
        /// <param name="subject">Posiadacz certyfikatu</param>
        /// <param name="serial">Numer seryjny certyfikatu.</param>
        /// <param name="issuer">Wystawca certyfikatu.</param>
        /// <param name="slot">Numer slota na którym poszukujemy certyfikatu.</param>
        /// <param name="userPin">PIN dla slota.</param>
        /// <returns>Lista pasujących certyfikatów.</returns>
        public IList<X509Certificate> GetCerts(X509Name subject, BigInteger serial, X509Name issuer, ulong slot, string userPin)
        {
            HsmCertificateSelector selector = new HsmCertificateSelector
            {
                Subject = subject,
                SerialNumber = serial,
                Issuer = issuer
            };
            var all = GetAllCertificates(slot, userPin);
            return selector.FindMatchCerts(all);
        }

        /// <summary>
        /// Metoda zwraca certyfikat ze store PKCS12 slotu.
        /// </summary>
        /// <param name="outdated">Flaga przeterminowania certyfikatu.</param>
        /// <param name="slot">Numer slotu.</param>
        /// <param name="pin">Pin dostępu do slotu.</param>
        /// <returns>Lista certyfikatów.</returns>
        public IList<X509Certificate> GetCertsWithPrvKey(bool outdated, ulong slot, string pin)
        {
            Pkcs12Store store = LoadPkcs12Store(slot, null, pin);
            List<X509Certificate> result = new List<X509Certificate>();
            // This reads the single entry stored under the fixed alias that MakeP12Store writes.
            // It needs LoadPkcs12Store to have succeeded, since a null store fails on this line.
            X509Certificate cert = store.GetCertificate(ALIAS).Certificate;
            if (outdated && !Certs.IsOutDated(cert))
            {
                result.Add(cert);
            } else
            {
                result.Add(cert);
            }
            return result;
        }

        /// <summary>
        /// Metoda zwraca pierwszy certyfikat z posortowanego łańcucha danego slota.
        /// </summary>
        /// <param name="slot">Numer slota (tokena).</param>
        /// <param name="userPin">Hasło do slota.</param>
        /// <returns>Certyfikat.</returns>
        public X509Certificate GetCert(ulong slot, string userPin)
        {
            // An empty slot gives null, otherwise the first certificate of the sorted chain is
            // returned.
            var all = GetChain(null, slot, userPin);
            return all.Count > 0 ? all[0] : null;
        }

        private string signatureAlgorithm(HashAlgorithmName algorithm, AsymmetricKeyParameter key)
        {
            string signAlg;
            // Only an EC public key selects ECDSA. Any other key, including a private key, falls
            // through to RSA. Callers must therefore pass the public half. For example, SHA256
            // with an EC key gives "SHA256WITHECDSA".
            if (key is Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)
            {
                signAlg = algorithm.Name + "WITH" + "ECDSA";
            } else
            {
                signAlg = algorithm.Name + "WITH" + "RSA";
                // PSS is chosen globally through IToken.RSA_SIGNATURE_PADDING, so signing and
                // verifying in this class always agree on the padding.
                if (IToken.RSA_SIGNATURE_PADDING == RSASignaturePadding.Pss)
                {
                    signAlg += "/PSS";
                }
            }
            return signAlg;
        }

        public IList<X509Certificate> GetAllCertificates(ulong slot, string userPin)
        {
            string slotPath = Slot2Link(slot);
            // Certificates are read from the separate .cert files, not from the PKCS#12 store, so
            // the PIN is not needed to list them.
            string[] certPaths = Directory.GetFiles(slotPath, $"*{CERT_EXT}");
            List<X509Certificate> all = new List<X509Certificate>();
            foreach(string certPath in certPaths)
            {
                byte[] pem = File.ReadAllBytes(certPath);
                X509Certificate cert = Certs.FromPem(pem);
                all.Add(cert);
            }
            return all;
        }
        public IList<X509Certificate> GetChain(X509Certificate cert, ulong slot, string userPin)
        {
            var all = GetAllCertificates(slot, userPin);
            Certs.Sort(all);
            return all;
        }

        /// <summary>
        /// Metoda generuje pare kluczy kryptograficznych i wkłada do tokena.
        /// </summary>
        /// <param name="keyType">Typ klucza: EC lub RSA.</param>
        /// <param name="keyLen">Długość klucza implementacyjne parametry.</param>
        /// <param name="alias">Etykieta.</param>
        /// <param name="slotNum">Oznaczenie slotu.</param>
        /// <param name="userPin">Numer PIN do slota.</param>
        /// <returns></returns>
        public AsymmetricKeyParameter GenKeyPair(KeyType keyType, KeyLen keyLen, string alias, ulong slotNum, string userPin)
        {
            AsymmetricCipherKeyPair keys;
            if (keyType == KeyType.EC)
            {
                IAsymmetricCipherKeyPairGenerator gen = GeneratorUtilities.GetKeyPairGenerator("ECDSA");
                // The key length is mapped to a named SEC curve, and lengths without a mapping
                // fall back to P-224.
                gen.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(ecKeyLenToId((uint)keyLen), new SecureRandom()));
                keys = gen.GenerateKeyPair();
            }
            else
            {
                var rnd = new SecureRandom();
                KeyGenerationParameters param = new Org.BouncyCastle.Crypto.KeyGenerationParameters(rnd, (int)keyLen);
                RsaKeyPairGenerator gen = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
                gen.Init(param);
                keys = gen.GenerateKeyPair();
            }
            // The private key never leaves this method unencrypted. Only the public half is
            // returned, and the pair is written to the slot encrypted with the user PIN.
            SaveKeyPair(slotNum, keys, userPin);
            return keys.Public;
        }

        private void SaveKeyPair(ulong slotNum, AsymmetricCipherKeyPair keyPair, string userPin)
        {
            TextWriter textWriter = new StringWriter();
            PemWriter pemWriter = new PemWriter(textWriter);
            pemWriter.WriteObject(keyPair);
            pemWriter.Writer.Flush();
            pemWriter.Writer.Close();
            string pemMessage = textWriter.ToString();
            _log.Info($"Zapis pary kluczy na slocie {slotNum}");
            // An existing key pair file is replaced under its current name. A new file is named
            // after the slot's label, so the slot must already have a .label file.
            string keyPairPaths = KeyPairPlace(slotNum);
            if (keyPairPaths != null && File.Exists(keyPairPaths))
            {
                File.Delete(keyPairPaths);
            } else
            {
                keyPairPaths = Dirs.Combine(Slot2Link(slotNum), Label(slotNum) + KEY_EXT);
            }
            // The pair is serialized as unencrypted PEM and then encrypted as a whole with the
            // PIN. GetKeyPair reverses exactly these steps, so both methods must keep the same
            // encoding.
            byte[] data = AES.EncryptByteArray(Encoding.ASCII.GetBytes(pemMessage), userPin);
            File.WriteAllBytes(keyPairPaths, data);
        }

        /// <summary>
        /// Metoda tworzy żądanie certyfikacji X509. 
        /// </summary>
        /// <param name="x500Name">Atrybuty posiadacza to co widnieje na certyfikacie (C, CN, O, SERIALNUMBER...).</param>
        /// <param name="pubKey">Klucz publiczniy posiadacza, nowego certyfikatu.</param>
        /// <param name="userPin">Numer PIN do slota.</param>
        /// <param name="hashAlgorithmName">Algorytm do haszowania sugerowane SHA256.</param>
        /// <param name="slotNum">Numer slota z parą kluczy.</param>
        /// <returns>Podpisane żądanie certyfikacji.</returns>
        public Pkcs10CertificationRequest GetCSR(string x500Name, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithmName, ulong slotNum, string userPin)
        {
            // The CSR is signed with the slot's stored pair, and its public key comes from that
            // pair. The pubKey argument is used only to choose the signature algorithm name.
            AsymmetricCipherKeyPair keys = GetKeyPair(slotNum, userPin);
            if (keys == null)
            {
                throw new ArgumentException("Nie wygenerowano kluczy!");
            }
            string signatureAlgorithm = Pkcs11AttrsHelper.SignatureAlgorithm(pubKey, hashAlgorithmName);
            // The request is built unsigned, its to-be-signed bytes are signed by this class, and
            // the signature is then attached. This is the same flow a hardware token would use.
            var certificationRequest = new Pkcs10CertificationRequestDelaySigned(signatureAlgorithm, new X509Name(x500Name), keys.Public, null);
            // przygotowanie do podpisania
            byte[] dataToSign = certificationRequest.GetDataToSign();
            byte[] csrSignature = Signature(dataToSign, hashAlgorithmName, keys);
            certificationRequest.SignRequest(csrSignature);
            return certificationRequest;
        }

        /// <summary>
        /// Podpisanie danych. Na podstawie danego slota pobierana jest para kluczy asymetrycznych.
        /// </summary>
        /// <param name="toSign">Dane do podpisania lub CSR lub obiekt w kodowaniu DER.</param>
        /// <param name="pubKey">Klucz publiczniy posiadacza, nowego/podpisywanego certyfikatu - tylko dla kompatybilności z biblioteką PKCS11.</param>
        /// <param name="hashAlgorithm">Algorytm do haszowania sugerowane SHA256.</param>
        /// <param name="slotNum">Numer slota.</param>
        /// <param name="upin">Numer PIN.</param>
        /// <returns>Podpis.</returns>
        public byte[] Signature(byte[] toSign, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm, ulong slotNum, string upin)
        {
            AsymmetricCipherKeyPair keyPair = GetKeyPair(slotNum, upin);
            return Signature(toSign, hashAlgorithm, keyPair);
        }

        /// <summary>
        /// Weryfikacja danych.
        /// </summary>
        /// <param name="dataSigned">Dane do weryfikowania.</param>
        /// <param name="signature">Podpis do zweryfikowania.</param>
        /// <param name="pubKey">Kluc publiczny pasujący do prawidłowego podpisu.</param>
        /// <param name="hashAlgorithm">Algorytm do haszowania.</param>
        /// <param name="slotNum">Numer slota.</param>
        /// <param name="upin">Numer PIN do slota.</param>
        /// <returns></returns>
        public bool Verify(byte[] dataSigned, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm, ulong slotNum, string upin)
        {
            AsymmetricCipherKeyPair keyPair = GetKeyPair(slotNum, upin);
            return Verify(dataSigned, signature, pubKey, hashAlgorithm);
        }

        /// <summary>
        /// Metoda dokonuje podpisu cyfrowego.
        /// </summary>
        /// <param name="toSign">Tekst do podpisania.</param>
        /// <param name="algorithm">Funkcja skrotu.</param>
        /// <returns>Podpisany tekst.</returns>
        public byte[] Signature(byte[] toSign, HashAlgorithmName algorithm, AsymmetricCipherKeyPair keyPair)
        {
            // Every signature is checked against the pair's own public key right after it is made,
            // and a mismatch throws instead of returning bytes.
            string signAlg = signatureAlgorithm(algorithm, keyPair.Public);
            ISigner sig = SignerUtilities.GetSigner(signAlg);
            sig.Init(true, keyPair?.Private);
            sig.BlockUpdate(toSign, 0, toSign.Length);
            byte[] signed = sig.GenerateSignature();
            // od razu to sprawdzanie zrobić.
            // weryfikacja.
            bool success = Verify(toSign, signed, keyPair?.Public, algorithm);
            if (!success)
            {
                throw new VerificationException("Błędna sygnatura!");
            }
            return signed;
        }

        /// <summary>
        /// Metoda sprawdza podpis na podstawie klucza publicznego.
        /// </summary>
        /// <param name="dataSigned">Podpisane dane.</param>
        /// <param name="signature">Podpis.</param>
        /// <param name="pubKey">Klucz publiczny certyfikatu porównawczego :).</param>
        /// <param name="hashAlgorithm">Funkcja skrotu.</param>
        /// <returns>Wartość logiczna. True - dane podpisane prawidłowo i posiadają podpis. False - w przeciwnym wypadku.</returns>
        public bool Verify(byte[] dataSigned, byte[] signature, AsymmetricKeyParameter pubKey, HashAlgorithmName hashAlgorithm)
        {
            string algorithm = signatureAlgorithm(hashAlgorithm, pubKey);
            ISigner sig = SignerUtilities.GetSigner(algorithm);
            sig.Init(false, pubKey);
            sig.BlockUpdate(dataSigned, 0, dataSigned.Length);
            bool result = sig.VerifySignature(signature);
            return result;
        }

        /// <summary>
        /// Metoda zwraca obiekt reprezentujący token (slot), po jego numerze slota.
        /// </summary>
        /// <param name="slot">Numer slota nowego slota/tokena.</param>
        /// <param name="upin">PIN dla slota/tokena. Musi być prawidłowy bo inaczej segment 'userPin' nie zostanie załadowany.</param>
        /// <returns>Token.</returns>
        public IToken GetToken(ulong slot, string upin)
        {
            var token = new Token12(this, slot, Label(slot), upin);
            return token;
        }

        /// <summary>
        /// Metoda zwraca obiekt reprezentujący token (slot), po jego nazwie.
        /// </summary>
        /// <param name="label">Nazwa tokena.</param>
        /// <param name="upin">PIN dla slota/tokena. Musi być prawidłowy bo inaczej segment 'userPin' nie zostanie załadowany.</param>
        /// <returns>Token.</returns>
        public IToken GetToken(string label, string upin)
        {
            // Unlike FindSlot, a subfolder with a non-numeric name or a failing label read is
            // logged and skipped. The first slot whose label matches wins.
            string[] dirs = Directory.GetDirectories(_tokensPlace);
            foreach (string dir in dirs)
            {
                try
                {
                    string lastDir = Dirs.GetLastPartDirectory(dir);
                    _log.Debug("Ostatni podkatalog " + lastDir);
                    ulong num = ulong.Parse(lastDir);
                    string lbl = Label(num);
                    if (string.Equals(label, lbl))
                    {
                        IToken token = new Token12(this, num, lbl, upin);
                        return token;
                    }
                }
                catch (Exception e)
                {
                    _log.Error("Niepoprawna nazwa slotu - " + dir, e);
                }
            }
            return null;
        }

        public IList<AsymmetricKeyParameter> GetAllPublicKeys(ulong slot, string userPin)
        {
            IList<X509Certificate> all = GetAllCertificates(slot, userPin);
            List<AsymmetricKeyParameter> keys = new List<AsymmetricKeyParameter>(all.Count);
            foreach(X509Certificate certificate in all)
            {
                keys.Add(certificate.GetPublicKey());
            }
            return keys;
        }

        public AsymmetricCipherKeyPair GetKeyPair(ulong slot, string upin)
        {
            // The file is read as "*.keypair" in the slot folder. If there is none, KeyPairPlace
            // returns null and the read throws. With a wrong PIN, decryption or PEM parsing fails,
            // or the cast leaves null.
            byte[] keysEny = File.ReadAllBytes(KeyPairPlace(slot));
            string keys = Encoding.ASCII.GetString(AES.DecryptByteArray(keysEny, upin));
            TextReader textReader = new StringReader(keys);
            PemReader pemReader = new PemReader(textReader);
            AsymmetricCipherKeyPair keyPair = pemReader.ReadObject() as AsymmetricCipherKeyPair;
            return keyPair;
        }

        public void MakeP12Store(ulong slot, string pin)
        {
            // The PKCS#12 file is rebuilt from the loose certificate files and the encrypted key
            // pair under the fixed alias. It is encrypted with the same PIN that protects the key
            // pair.
            IList<X509Certificate> certs = GetChain(null, slot, pin);
            X509CertificateEntry[] certEntries = Certs.ToCertEntries(certs).ToArray();
            AsymmetricCipherKeyPair keyPair = GetKeyPair(slot, pin);
            AsymmetricKeyEntry keyEntry = new AsymmetricKeyEntry(keyPair.Private);
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(ALIAS, keyEntry, certEntries);
            MemoryStream buffer = new MemoryStream();
            store.Save(buffer, pin.ToCharArray(), new SecureRandom());
            // The file is named after the slot label, and any previous .p12 is replaced. The new
            // bytes are written only after the store has been built and saved into memory.
            string p12Path = Dirs.Combine(Slot2Link(slot), Label(slot) + P12_EXT);
            if (File.Exists(p12Path))
            {
                File.Delete(p12Path);
            }
            File.WriteAllBytes(p12Path, buffer.ToArray());
        }

        public IList<IToken> GetTokens(int limit)
        {
            // Tokeny bez PIN-u: certyfikaty są czytane z plików .cert
            return GetSlots().Take(limit).Select(s => (IToken)new Token12(this, s.Num, s.Label, null)).ToList();
        }

        public IList<IToken> GetTokens(byte[] certHash)
        {
            return GetSlots().Where(s => GetCert(certHash, s.Num, null) != null)
                .Select(s => (IToken)new Token12(this, s.Num, s.Label, null)).ToList();
        }

        public Slot11 GetSlot(string label)
        {
            return GetSlots().FirstOrDefault(s => string.Equals(s.Label, label));
        }

        public Slot11 GetSlot(ulong slot)
        {
            return Directory.Exists(Slot2Link(slot)) ? new Slot11 { Num = slot, Label = Label(slot) } : null;
        }

        /// <summary>
        /// Sloty to podkatalogi o nazwach liczbowych w katalogu tokenów.
        /// </summary>
        public IList<Slot11> GetSlots()
        {
            List<Slot11> slots = new List<Slot11>();
            foreach (string dir in Directory.GetDirectories(_tokensPlace))
            {
                if (ulong.TryParse(Dirs.GetLastPartDirectory(dir), out ulong num))
                {
                    slots.Add(new Slot11 { Num = num, Label = Label(num) });
                }
            }
            return slots;
        }

        public X509Certificate GetCert(X509Name subject, ulong slot, string userPin)
        {
            return GetAllCertificates(slot, userPin).FirstOrDefault(c => c.SubjectDN.Equivalent(subject));
        }

        public AsymmetricKeyParameter GetPublicKey(string alias, ulong slot, string userPin)
        {
            return GetKeyPair(slot, userPin).Public;
        }

        public AsymmetricKeyParameter GetPrivateKey(ulong slot, string userPin)
        {
            return GetKeyPair(slot, userPin).Private;
        }

        public int GetPrivKeysNumber(ulong slot, string userPin)
        {
            return KeyPairPlace(slot) != null ? 1 : 0;
        }

        public bool IsKeyPair(AsymmetricKeyParameter pubKey, ulong slotNum, string userPin)
        {
            return KeyPairPlace(slotNum) != null && GetKeyPair(slotNum, userPin).Public.Equals(pubKey);
        }

        public string GetAlias(string label)
        {
            return ALIAS;
        }

        public string Address()
        {
            return _tokensPlace;
        }

        private DerObjectIdentifier ecKeyLenToId(uint keyLen)
        {
            switch (keyLen)
            {
                case (uint)KeyLen.EC_224:
                    return SecObjectIdentifiers.SecP224r1;
                case (uint)KeyLen.EC_384:
                    return SecObjectIdentifiers.SecP384r1;
                case (uint)KeyLen.EC_521:
                    return SecObjectIdentifiers.SecP521r1;
                default:
                    return SecObjectIdentifiers.SecP224r1;
            }
        }
    }
}
