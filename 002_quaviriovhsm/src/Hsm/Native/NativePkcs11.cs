using Net.Pkcs11Interop.HighLevelAPI;
using quavirio.vhsm.Config;

namespace quavirio.vhsm.Hsm.Native
{
    /// <summary>
    /// Dowolna biblioteka PKCS#11 wskazana w konfiguracji (Cryptoki).
    /// </summary>
    internal class NativePkcs11 : Pkcs11
    {
        public static IPkcs11 GetInstance(string config)
        {
            VhsmConfig cfg = VhsmConfig.LoadConfig(config);
            return GetInstance(cfg, () => new NativePkcs11(cfg));
        }

        private NativePkcs11(VhsmConfig cfg)
            : base(cfg, new Pkcs11InteropFactories())
        {
        }
    }
}
