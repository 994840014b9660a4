using System;
using log4net;
using Net.Pkcs11Interop.HighLevelAPI;
using quavirio.vhsm.Config;
using quavirio.vhsm.Util;

namespace quavirio.vhsm.Hsm.SoftHsm2
{
    /// <summary>
    /// SoftHSM2: biblioteka PKCS#11 (Cryptoki), jej konfiguracja (Config, eksportowana jako SOFTHSM2_CONF)
    /// i narzędzie softhsm2-util (Utility) do usuwania tokenów.
    /// </summary>
    internal class SoftHsm : Pkcs11
    {
        private static ILog _log = LogManager.GetLogger("SoftHsm");

        public static IPkcs11 GetInstance(string config)
        {
            VhsmConfig cfg = VhsmConfig.LoadConfig(config);
            return GetInstance(cfg, () => new SoftHsm(cfg));
        }

        private SoftHsm(VhsmConfig cfg)
            : base(prepare(cfg), new Pkcs11InteropFactories())
        {
        }

        /// <summary>
        /// SOFTHSM2_CONF musi być ustawione przed C_Initialize
        /// </summary>
        private static VhsmConfig prepare(VhsmConfig cfg)
        {
            if (!string.IsNullOrEmpty(cfg.Config))
            {
                Environment.SetEnvironmentVariable("SOFTHSM2_CONF", Dirs.GetFullPath(cfg.Config));
            }
            return cfg;
        }

        /// <summary>
        /// Usuwa token narzędziem softhsm2-util (po numerze seryjnym tokena).
        /// </summary>
        public override void DeleteSlot(ulong slot)
        {
            Slot11 slot11 = GetSlot(slot);
            if (slot11 == null)
            {
                _log.Info($"Nie ma takiego slotu {slot}. Nic nie skasowano");
                return;
            }
            string utility = string.IsNullOrEmpty(_cfg.Utility) ? "softhsm2-util" : _cfg.Utility;
            string rv = ShellHelper.Execute($"'{utility}' --delete-token --serial '{slot11.Serial}'");
            _log.Info(rv);
        }
    }
}
