/*
 * Handles SealInfoCommand by listing the certificate of each configured seal whose token returns
 * one. When Info is "VERIFY", each certificate is also validated and the results go into the
 * response. Validation is overridden to check the certificate against EU qualified CA certificates
 * through a locally built CertificateVerification, instead of the remote service. Reports are
 * cached per certificate hash, and SealSignatureHandler later reads that cache to judge the
 * signer's certificate. The response also carries the seals configuration serialized with PINs
 * cleared.
 */
using System.Globalization;
using System.Numerics;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using quavirio.websig.SB.Certs;
using BELLAREN.Infrastructure.Logging;
using obderex.dss;
using obderex.dss.Utils;
using seal.QSealDto;
using seal.QSealDto.Types;
using seal.QSealRole.Abstracts;
using seal.QSealRole.Config;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.X509;
using seal.QSealRole.Cache;
using wpe.access;
using wpe.access.report;


namespace seal.QSealRole.Commands;




//--------------------------------------------------------------------------
public class SealInfoHandler : BaseSealHandler<SealInfoCommand>
//--------------------------------------------------------------------------
{
    private static readonly ILogger Log = LogManager.Get("SealInfoHandler");
    public string HsmType { get; set; }

    /// <summary>
    /// Created on the first validation run with the EU trusted roots fetched then. Later
    /// validations in the same handler instance reuse it without refreshing those roots.
    /// </summary>
    private CertificateVerification _verifier = null;




    //----------------------------------------------------------------------
    public override async Task<object> InvokeAsync(SealInfoCommand input, Dictionary<string, string> properties)
    //----------------------------------------------------------------------
    {
        try
        {
            Log.Info("Żądanie udostępnienia informacji o przyłączonych pieczęciach");
            // 1. informacje o certyfikatach pieczęci
            ISealsConfig sealsCfg = await GetSealsCfg();
            List<CertWrap> wraps = new List<CertWrap>();

            foreach (Seal seal in sealsCfg.Seals)
            {
                // A seal with no token, or whose token returns no certificate, is left out of the
                // list and of the count.
                X509Certificate cert = seal.Token?.GetCertificate();
                if (cert == null)
                    continue;

                var x500 = cert.SubjectDN;
                // A subject with no CN gives a null Cn.
                string cn = x500.GetValueList(X509Name.CN).Cast<string>().FirstOrDefault();
                
                CertificateReport verify;
                // Only "VERIFY", in any letter case, triggers validation. Any other value,
                // including null, leaves verify null.
                if (string.Equals(input.Info, "VERIFY", StringComparison.OrdinalIgnoreCase))
                    verify = await DoCertificateValidation(cert);
                else 
                    verify = null;

                // The serial is read as a hex string with a leading "0" so that a high first bit
                // is not taken as a sign. For example, serial 0x80 becomes "080", which parses as
                // 128, not -128. Zastosowanie is 2 when CertType contains "SEAL", 1 for any other
                // type, and null with no report. Walidacja is -1 when no report exists.
                CertWrap wrap = new CertWrap()
                {
                    Issuer = cert.IssuerDN.ToString(),
                    Subject = x500.ToString(),
                    Cn = cn,
                    Serial = BigInteger.Parse("0"+cert.SerialNumber.ToString(16), NumberStyles.AllowHexSpecifier),
                    NotBefore = cert.NotBefore,
                    NotAfter = cert.NotAfter,
                    Hash = AlgorithmUtil.Sha256(cert.GetEncoded()),

                    Kwalifikacja = verify?.Qualified,
                    Walidacja = verify?.Validation ?? -1,
                    WalidacjaOpis = verify?.Indication,
                    Informacja = verify?.SubIndication,
                    Zastosowanie = verify?.CertType == null? null : verify.CertType.ToUpper().Contains("SEAL")? 2 : 1
                };

                // A report with Status other than "SUCCESS" overrides the description with the
                // service's Alert and sets Walidacja to -2.
                if (verify == null)
                    wrap.Informacja = "Nie zlecono walidacji certyfikatu";
                else if (verify.Status != "SUCCESS")
                {
                    wrap.WalidacjaOpis = "Weryfikacja certyfikatu - nieudana. " + verify.Alert;
                    wrap.Walidacja = -2;
                }
                
                wraps.Add(wrap);
            }

            
            // 2. usuwamy PIN-y i serializujemy konfigurację
            foreach (Seal sc in sealsCfg.Seals)
            {
                // Pin is set to null on the Seal objects of the configuration itself, so it
                // happens before serialization.
                sc.Pin = null;
            }
            var config = Json.Serialize(sealsCfg.Seals, false); 
            // Braces in the JSON are replaced with parentheses, so InfoType no longer holds valid
            // JSON.
            config = config?.Replace("{", "(").Replace("}", ")");

            SealInfoCommit response = new SealInfoCommit()
            {
                Result = "SUCCESS", 
                Comment = $"Znaleziono {wraps.Count} przyłączonych pieczęci",
                CertInfos = wraps, 
                InfoType = config
            };
            return response;
        }
        catch (Exception e)
        {
            // Any exception in the steps above becomes a FAILURE commit whose Comment joins the
            // message, the source and the full exception text.
            Log.Error("Błąd serwisu Info", e);
            return new SealInfoCommit()
            {
                Result = "FAILURE", Comment = "1. " + e.Message + "| " + e.Source + "| " + e
            };

        }
    }

    // ----------------------------------------------------------------------
    protected IList<ITokenInfo> ToTokenInfos(IList<IToken> tokens)
    //----------------------------------------------------------------------
    {
        // Maps each token to its GetInfo result, in the same order. An empty list gives an empty
        // list.
        IList<ITokenInfo> s = new List<ITokenInfo>();
        foreach (IToken t in tokens)
        {
            s.Add(t.GetInfo());
        }

        return s;
    }


    // ----------------------------------------------------------------------
    protected override async Task<CertificateReport> DoCertificateValidation(X509Certificate cert)
    //----------------------------------------------------------------------
    {
        // 1. wynik walidacji pobieramy z pamięci cache 
        object o = MemCache.GetItem(CacheConsts.IdCertyfikatu(cert));
        if (o is CertificateReport certRep)
            return certRep;

        // 2. trzeba zlecić : pobieramy certyfikaty ze strony DSS
        DssCertificate dss = new DssCertificate();
        string tsl = await dss.GetCountryTslUri("EU");
        // The EU qualified CA certificates are downloaded on every cache miss, but they are added
        // to the verifier only when it is first created.
        var trusted = await dss.GetCountryQcCaCertificatesX509("EU");

        // 3. można zlecić weryfikację
        if (_verifier == null)
        {
            _verifier = new CertificateVerification();
            _verifier.AddTrustedRootCA(trusted);
        }
        _verifier.Validate(cert);
        int general = _verifier.GetGeneralResult();
        int detailed = _verifier.GetDetailedResult();             
        var qcs = DssUtils.GetQCStatementsIdList(cert);
        QcStatementUtil qc = new QcStatementUtil(qcs);
        // Status is always "SUCCESS" here. The outcome of validation sits in Validation and in the
        // two descriptions.
        CertificateReport report = new CertificateReport() 
        { 
            CertType = qc.GetQcType().ToString(),
            Qualified = qc.IsQualified(),
            Validation = _verifier.GeneralResult,
            Indication = _verifier.GeneralResultDescription,
            SubIndication = _verifier.DetailedResultDescription,
            Status = "SUCCESS"
        };
        
        // 4. wynik wrzucamy do pamięci cache
        MemCache.AddItem(CacheConsts.IdCertyfikatu(cert), report);

        return report;
    }
}
