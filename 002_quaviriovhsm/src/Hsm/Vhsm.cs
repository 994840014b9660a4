/*
 * Front end that picks one IPkcs11 back end by HSM type and forwards token creation, deletion and
 * lookup to it. The type comes either from the caller or from a config file found through
 * Dirs.Combine. The config path is kept so that Configuration can reload the file, insert the back
 * end's address and serialize the result.
 */
using System;
using System.Collections.Generic;

using quavirio.vhsm.Util;

namespace quavirio.vhsm.Hsm
{
    public class Vhsm : IVhsm
    {
        private IPkcs11 _pkcs;

        /// <summary>
        /// Path given at construction; when built from config, it is the config file path.
        /// </summary>
        private string _cfgPath;

        internal IPkcs11 Pkcs11
        {
            get => _pkcs;
            private set => _pkcs = value;
        }

        /// <summary>
        /// Each handled type is passed the same path for its back end's GetInstance. Any other
        /// value, including Pkcs12Dbase, throws ArgumentException.
        /// </summary>
        private Vhsm(HsmType hsmType, String pathToCryptoki)
        {
            this._cfgPath = pathToCryptoki;

            switch (hsmType)
            {
                case HsmType.Softhsm:
                    this._pkcs = quavirio.vhsm.Hsm.SoftHsm2.SoftHsm.GetInstance(pathToCryptoki);
                    break;
                case HsmType.Pkcs12Folder:
                    this._pkcs = quavirio.vhsm.Hsm.FolderHsm.Pkcs12Folder.GetInstance(pathToCryptoki);
                    break;
                case HsmType.Utimaco:
                    this._pkcs = quavirio.vhsm.Hsm.Utimaco.UtimacoCP5.GetInstance(pathToCryptoki);
                    break;
                case HsmType.Pkcs11:
                    this._pkcs = quavirio.vhsm.Hsm.Native.NativePkcs11.GetInstance(pathToCryptoki);
                    break;
                default:
                    throw new ArgumentException(string.Format("Nieznany typ HSMa: '{0}'", hsmType));
            }
        }

        static internal IVhsm GetInstance(HsmType hsmType, String pathToCryptoki)
        {
            return new Vhsm(hsmType, pathToCryptoki);
        }

        /// <summary>
        /// The combined path serves both as the config source and as the path handed to the back
        /// end.
        /// </summary>
        static internal IVhsm GetInstance(String pathToCryptoki)
        {
            String cfg = Dirs.Combine(pathToCryptoki);
            Config.VhsmConfig jcnf = Config.VhsmConfig.LoadConfig(cfg);
            return GetInstance(translateType(jcnf.Type), cfg);
        }

        /// <summary>
        /// Returns null without touching the back end when label or pin is null or empty. The SO
        /// PIN falls back to the user PIN, and the new token is read back by label.
        /// </summary>
        public IToken CreateToken(ulong slot, string label, string pin, string sopin = null)
        {
            if (String.IsNullOrEmpty(label) || String.IsNullOrEmpty(pin))
            {
                return null;
            }

            _pkcs.CreateSlot(slot, label, pin, sopin ?? pin);

            return this._pkcs.GetToken(label, pin);
        }
        /// <summary>
        /// Deletes the whole slot identified by the token's slot number.
        /// </summary>
        public void DeleteToken(IToken token)
        {
            this._pkcs.DeleteSlot(token.Slot);
            return;
        }

        /// <summary>
        /// Labels follow the order of GetSlots; a slot without a label contributes a null entry.
        /// </summary>
        public IList<String> GetAllTokenLabels()
        {
            IList<Slot11> s = _pkcs.GetSlots();
            List<String> l = new List<string>(s.Count);
            foreach (Slot11 slot in s)
            {
                l.Add(slot.Label);
            }
            return l;
        }
        public IToken GetToken(String label, String pin)
        {
            IToken token = _pkcs.GetToken(label, pin);
            return token;
        }
        public IToken GetToken(ulong num, String pin)
        {
            IToken token = _pkcs.GetToken(num, pin);
            return token;
        }

        public IList<IToken> GetTokens(int limit)
        {
            IList<IToken> l = this._pkcs.GetTokens(limit);
            return l;
        }

        public IList<IToken> GetTokensWith(byte[] certHash)
        {
            return _pkcs.GetTokens(certHash);
        }

        /// <summary>
        /// Reloads the config from disk on each call and replaces Tokeny with the back end's
        /// address in the loaded object only; the file is not written here.
        /// </summary>
        public String Configuration()
        {
            Config.VhsmConfig cfg = Config.VhsmConfig.LoadConfig(_cfgPath);
            String addr = _pkcs.Address();
            cfg.Tokeny = addr;
            String rv = Json.Serialize(cfg, true);
            return rv;
        }

        /// <summary>
        /// Matching ignores case: "softhsm2" becomes "SOFTHSM2" and maps to Softhsm. Unrecognised
        /// names fall back to Pkcs11, and a null type throws NullReferenceException from ToUpper.
        /// </summary>
        private static HsmType translateType(String type)
        {
            switch (type.ToUpper())
            {
                case ("SOFTHSM"):
                case ("SOFTHSM2"):
                    return HsmType.Softhsm;
                case ("UTIMACO"):
                    return HsmType.Utimaco;
                case ("PKCS11"):
                    return HsmType.Pkcs11;
                case ("PKCS12FOLDER"):
                    return HsmType.Pkcs12Folder;
                case ("PKCS12DBASE"):
                    return HsmType.Pkcs12Dbase;
                default:
                    return HsmType.Pkcs11;
            }
        }

    }
}
