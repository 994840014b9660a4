/*
 * Loads the list of seals from a JSON file and tries to open each seal's token through its
 * Cryptoki library, storing the token and its online state on the Seal object. FindSeal later
 * walks the same list to find the token that holds the certificate a selector describes, first by
 * certificate hash and then by subject, serial and issuer. FindSeal also updates the IsOnline
 * flags, so they reflect the last lookup as well as the initial load.
 */
using System.Collections.Generic;
using System.IO;
using BELLAREN.Infrastructure.Exceptions;
using BELLAREN.Infrastructure.Logging;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using seal.QSealDto.Types;
using seal.QSealRole.Common;

namespace seal.QSealRole.Config
{
    public class SealsConfig : ISealsConfig
    {
        private static readonly ILogger Log = LogManager.Get("SealsConfig");
        public IList<Seal> Seals { get; }
        
        public SealsConfig(string path2SealsCfg)
        {
            string sealsCfg = File.ReadAllText(path2SealsCfg);
            // If deserialization returns null, the foreach below throws, so an empty or unreadable
            // file stops construction; errors for a single seal do not.
            Seals = Json.Deserialize<List<Seal>>(sealsCfg);

            //dopisanie informacji o statusie każdej pieczęci
            foreach (var seal in Seals ?? throw new System.ApplicationException("Problem z plikiem konfiguracyjnym " + path2SealsCfg))
            {
                try
                {
                    Log.Debug($"Sprawdzanie pieczęci : {seal.Label}, {seal.Slot}, {seal.Cryptoki}, {Dirs.GetFullPath(seal.Cryptoki)}");
                    
                    IVhsm hsm = IVhsm.GetInstance(seal.Cryptoki);
                    
                    IToken token = null;
                    
                    // A slot number takes precedence over a label. A seal with neither is skipped
                    // and keeps Token null and IsOnline false.
                    if (seal.Slot.HasValue)
                    {
                       token = hsm.GetToken(seal.Slot.Value, seal.Pin);
                    }else if (seal.Label != null)
                    {
                        token = hsm.GetToken(seal.Label, seal.Pin);
                    }else{
                        continue;
                    }
                    seal.Token = token;
                    seal.IsOnline = token != null;

                    Log.Debug($"Pieczęć jest on-line? {seal.IsOnline}");
                }
                catch (System.Exception ex)
                {
                    // A failure for one seal is only logged at debug level, and loading continues
                    // with the next seal. Token is assigned only after GetToken returns, so the
                    // failed seal stays offline.
                    Log.Debug("Błąd ładowania konfiguracji pieczęci " + seal.Label + ". \n" + ex?.ToString());
                }
            }
        }

        public bool FindSeal(TokenSelector selector, out IToken token, out X509Certificate cert)
        {
            Ensure.NotNull(nameof(selector), selector);

            token = null;
            cert = null;

            foreach (var seal in Seals)
            {
                if (seal.Token == null)
                {
                    Log.Debug("Token " + seal.Label + " off-line");
                    seal.IsOnline = false;
                    continue;
                }else if (selector.Hash != null)
                {
                    cert = seal.Token.GetCertificate(Utils.Hex2Array(selector.Hash));
                    if ( cert != null)
                    {
                        Log.Debug("Token " + seal.Label + " - znaleziono po hash " + selector.Hash);
                        token = seal.Token;
                        seal.IsOnline = true;
                        break;
                    }
                }
                // When a hash is given but not found on this token, control falls through to the
                // subject, serial and issuer search on the same token.
                X509Name subject = selector.Subject != null ? new X509Name(selector.Subject) : null;
                // The serial's decimal text is prefixed with "0" before parsing; serial 4660
                // becomes "04660", which still parses as 4660.
                Org.BouncyCastle.Math.BigInteger serial = selector.Serial.HasValue
                                                              ? new Org.BouncyCastle.Math.BigInteger("0" + selector.Serial.ToString())
                                                              : null;
                X509Name issuer = selector.Issuer != null ? new X509Name(selector.Issuer) : null;          

                Log.Debug($"Szukanie po subject: {subject}, serialNumber: {serial}, issuer: {issuer}");
                IList<X509Certificate> certs = seal.Token.GetCertificates(subject, serial, issuer); 
                // Exactly one match selects this token and ends the search. Several matches on one
                // token abort the whole lookup with an exception instead of choosing one.
                if(certs?.Count == 1)
                {
                    Log.Debug("Wybrano token " + seal.Label + ". Token jest on-line");
                    token = seal.Token;
                    cert = certs[0];
                    seal.IsOnline = true;
                    break;
                } else if (certs?.Count > 1)
                {
                    seal.IsOnline = true;
                    throw new BusinessException("Brak jednoznacznego wskazania pieczęci");
                }else
                {                    
                    Log.Debug("Liczba zwróconych certyfikatów " + (certs?.Count));
                    Log.Debug("Ten token " + seal.Label + " nie zawiera poszukowanego certyfikatu");
                }
            }

            // Returns true only when both a token and a certificate were set. A token with no
            // match lets the loop move on to the next seal.
            return token != null && cert != null;
        }


    }
}
