using System.IO;
using log4net;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.CP5.Common;
using Net.Pkcs11Interop.CP5.HighLevelAPI;
using Net.Pkcs11Interop.CP5.HighLevelAPI80.Factories;
using Net.Pkcs11Interop.HighLevelAPI;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using quavirio.vhsm.Config;

namespace quavirio.vhsm.Hsm.Utimaco
{
    /// <summary>
    /// Utimaco CryptoServer z rozszerzeniem CP5. Gdy konfiguracja wskazuje klucz uwierzytelnienia (Authkey),
    /// nowy klucz prywatny jest inicjowany (CKM_CP5_INITIALIZE), a przed każdym podpisem autoryzowany
    /// (CKM_CP5_AUTHORIZE) podpisem tym kluczem. Bez Authkey działa jak zwykła biblioteka PKCS#11.
    /// Rozszerzenie CP5 jest zbudowane dla interfejsu 80 (64-bitowy Linux).
    /// </summary>
    internal class UtimacoCP5 : Pkcs11
    {
        private static ILog _log = LogManager.GetLogger("UtimacoCP5");

        /// <summary> Bajt protokołu w CK_CP5_AUTH_DATA </summary>
        private const byte AUTH_PROTOCOL = 0;
        /// <summary> Liczba użyć klucza po jednej autoryzacji </summary>
        private const ulong AUTH_COUNTER = 1;

        private readonly AuthSigner _authSigner;

        public static IPkcs11 GetInstance(string config)
        {
            VhsmConfig cfg = VhsmConfig.LoadConfig(config);
            return GetInstance(cfg, () => new UtimacoCP5(cfg));
        }

        private UtimacoCP5(VhsmConfig cfg)
            : base(cfg, new Pkcs11InteropFactories(
                new Net.Pkcs11Interop.HighLevelAPI80.Factories.Pkcs11LibraryFactory(),
                new Net.Pkcs11Interop.HighLevelAPI80.Factories.SlotFactory(),
                new MockSessionFactory(cfg.Cryptoki),
                new Net.Pkcs11Interop.HighLevelAPI80.Factories.ObjectAttributeFactory(),
                new Net.Pkcs11Interop.HighLevelAPI80.Factories.ObjectHandleFactory(),
                new Net.Pkcs11Interop.HighLevelAPI80.Factories.MechanismFactory(),
                new MockMechanismParamsFactory()))
        {
            if (!string.IsNullOrEmpty(cfg.Authkey))
            {
                using (TextReader reader = File.OpenText(cfg.Authkey))
                {
                    _authSigner = new AuthSigner((AsymmetricCipherKeyPair)new PemReader(reader).ReadObject());
                }
                _log.Debug("Klucz uwierzytelnienia CP5 " + cfg.Authkey);
            }
        }

        protected override void keyGenerated(ISession session, IObjectHandle privateKey)
        {
            if (_authSigner == null)
            {
                return;
            }
            IMockMechanismParamsFactory pf = (IMockMechanismParamsFactory)session.Factories.MechanismParamsFactory;
            RsaKeyParameters authKey = _authSigner.PublicKey;
            using (IMechanism mechanism = session.Factories.MechanismFactory.Create((CKM)CKM_CP5.CKM_CP5_INITIALIZE,
                pf.CreateCkCp5InitializeParams(pf.CreateCkCp5AuthData(authKey.Modulus.ToByteArrayUnsigned(), authKey.Exponent.ToByteArrayUnsigned(), AUTH_PROTOCOL), false)))
            {
                ((IMockSession)session).InitializeOrAuthorizeKey(mechanism, privateKey, _authSigner);
            }
        }

        protected override void beforeSignature(ISession session, IObjectHandle privateKey)
        {
            if (_authSigner == null)
            {
                return;
            }
            IMockMechanismParamsFactory pf = (IMockMechanismParamsFactory)session.Factories.MechanismParamsFactory;
            using (IMechanism mechanism = session.Factories.MechanismFactory.Create((CKM)CKM_CP5.CKM_CP5_AUTHORIZE,
                pf.CreateCkCp5AuthorizeParams(pf.CreateCkCp5AuthParam(AUTH_COUNTER))))
            {
                ((IMockSession)session).InitializeOrAuthorizeKey(mechanism, privateKey, _authSigner);
            }
        }
    }
}
