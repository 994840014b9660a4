/*
 * Loads the virtual HSM settings from a JSON file and turns relative file paths in it into paths
 * next to that file. LoadConfig reads and deserializes the whole file, then checks Cryptoki,
 * Config, Utility, Authkey and SuperUserKey in turn. Type, SuperUser and Tokeny are kept exactly
 * as read. ToString serializes the object back to JSON.
 */
using System.IO;
using quavirio.vhsm.Util;

namespace quavirio.vhsm.Config
{
    /// <summary>
    /// Wirtualny hsm wczytuje plik z ustawieniami.
    /// </summary>
    public class VhsmConfig
    {
        static readonly log4net.ILog _log = log4net.LogManager.GetLogger(nameof(VhsmConfig));
        public string Type { get; set; }
        /// <summary> Biblioteka sprzętowego HSM tylko Utimaco</summary>
        public string Cryptoki { get; set; }
        /// <summary> plik konfiguracyjny na potrzeby biblioteki</summary>
        public string Config { get; set; }
        /// <summary>  plik wykonywalny narzędzia nie używany. </summary>
        public string Utility { get; set; }
        /// <summary>Ścieżka do klucza uwierzytelnienia</summary> 
        public string Authkey { get; set; }
        /// <summary> Identyfikator super użytkownika (SO) </summary>
        public string SuperUser { get; set; }
        /// <summary> plik klucza prytatnego </summary>
        public string SuperUserKey { get; set; }

        public string Tokeny { get; set; }

        /// <summary>
        /// ładuje i ustawia config
        /// </summary>
        /// <param name="cfg">ścieżka do pliku z konfigiracją</param>
        /// <returns></returns>
        public static VhsmConfig LoadConfig(string cfg)
        {
            _log.Debug("Pobranie konfiguracji z pliku " + cfg);
            // Existence is only logged here; a missing file fails in ReadAllText on the next line
            // with the runtime's file exception.
            _log.Debug(string.Format("Plik konfiguracji istnieje : {0}", File.Exists(cfg)));
            string ding = File.ReadAllText(cfg);
            _log.Debug("Odczytano konfigurację : " + ding);
            VhsmConfig vhsmConfig = Json.Deserialize<VhsmConfig>(ding);

            // The directory is taken from the absolute form of cfg, so a relative config path is
            // first resolved against the current directory.
            string cfgDirectory = Dirs.GetDirectoryName(Dirs.GetFullPath(cfg));
            cfgDirectory = Dirs.GetFullPath(cfgDirectory);
            // A path that exists as written, whether absolute or relative to the working
            // directory, is kept; otherwise it is tried relative to the config file's directory.
            // For example, config /etc/vhsm/vhsm.json with Cryptoki lib/p11.so not found from the
            // working directory becomes /etc/vhsm/lib/p11.so if that file exists. A null or empty
            // Cryptoki skips the check.
            if (!string.IsNullOrEmpty(vhsmConfig.Cryptoki) && !File.Exists(vhsmConfig.Cryptoki))
            {
                string biblHsm = Dirs.Combine(cfgDirectory, vhsmConfig.Cryptoki);
                if (File.Exists(biblHsm))
                {
                    vhsmConfig.Cryptoki = biblHsm;
                }
                else
                {
                    // Only the library is mandatory: if neither location exists, loading stops
                    // with the value as written, while the other paths below are simply left
                    // unchanged.
                    throw new FileNotFoundException(vhsmConfig.Cryptoki);
                }
            }
            if (vhsmConfig.Config != null && !File.Exists(vhsmConfig.Config))
            {
                string config = Dirs.Combine(cfgDirectory, vhsmConfig.Config);
                if (File.Exists(config))
                {
                    vhsmConfig.Config = config;
                }
            }
            if (vhsmConfig.Utility != null && !File.Exists(vhsmConfig.Utility))
            {
                string utility = Dirs.Combine(cfgDirectory, vhsmConfig.Utility);
                if (File.Exists(utility))
                {
                    vhsmConfig.Utility = utility;
                }
            }
            if (vhsmConfig.Authkey != null && !File.Exists(vhsmConfig.Authkey))
            {
                string authkey = Dirs.Combine(cfgDirectory, vhsmConfig.Authkey);
                if (File.Exists(authkey))
                {
                    vhsmConfig.Authkey = authkey;
                }
            }
            if (vhsmConfig.SuperUserKey != null && !File.Exists(vhsmConfig.SuperUserKey))
            {
                string superkey = Dirs.Combine(cfgDirectory, vhsmConfig.SuperUserKey);
                if (File.Exists(superkey))
                {
                    vhsmConfig.SuperUserKey = superkey;
                }
            }

            return vhsmConfig;
        }

        public override string ToString()
        {
            string node = Json.Serialize(this, false);
            return node;
        }
    }
}
