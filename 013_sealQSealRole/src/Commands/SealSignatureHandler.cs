/*
 * Handles SealSignatureCommand. It picks the seal matching the selector, signs the document in the
 * requested profile, and attaches the signer certificate's status. That status comes only from a
 * validation report cached earlier under the certificate's hash, so before any VERIFY run the
 * certificate is reported as invalid with no reason. Configuration and signer setup errors return
 * FAILURE commits. Errors raised while signing are not caught here.
 */
using quavirio.common;
using BELLAREN.Infrastructure.Logging;
using Org.BouncyCastle.X509;
using seal.QSealDto;
using seal.QSealDto.Types;
using seal.QSealRole.Abstracts;
using wpe.access.report;
using seal.QSealRole.Cache;
using seal.QSealRole.Config;

namespace seal.QSealRole.Commands;


//--------------------------------------------------------------------------
public class SealSignatureHandler : BaseSealHandler<SealSignatureCommand>
//--------------------------------------------------------------------------
{
    private static readonly ILogger Log = LogManager.Get("SealSignatureHandler");

    //----------------------------------------------------------------------
    public override async Task<object> InvokeAsync(SealSignatureCommand input, Dictionary<string, string> properties)
    //----------------------------------------------------------------------
    {
        Log.Debug($"Wpłynęło żądanie wykonania pieczęci {input.Selector}");

        ISealsConfig tokensConfig = await GetSealsCfg();
        // A null configuration returns a FAILURE commit. A missing or unreadable file instead
        // makes GetSealsCfg throw.
        if (tokensConfig == null)
        {
            return new SealSignatureCommit()
                { Result = "FAILURE", Comment = "Nie podłączono pieczęci" };
        }
        
        SealSigner signer;
        try
        {
            // Constructor errors, for example no seal matching the selector, are turned into a
            // FAILURE commit carrying the exception message.
            signer = new SealSigner(tokensConfig, input.Selector);
        }
        catch (Exception e)
        {
            Log.Error(e.ToString());
            return new SealSignatureCommit()
            {
                Result = "FAILURE", 
                Comment = e.Message
            };
        }
        
        // The SignatureFormat number is cast straight to SignatureProfile: 1 is PAdES, and 11 to
        // 13 are the XAdES forms.
        RemoteDocument signedDocument = signer.Signature(input.Document, (SignatureProfile)input.SignatureFormat, input.User);
        // Null when this certificate was never validated or its cache entry has expired.
        CertificateReport status = MemCache.GetItem(CacheConsts.IdCertyfikatu(signer.Certificate))
            as CertificateReport;
        SealSignatureCommit commit = new SealSignatureCommit()
        {
            Result = "SUCCESS", 
            SignedDocument = signedDocument,
            SignerCertStatus = new CertificateStatus()
            {
                Selector = input.Selector,
                IsValid = StatusOfCertificate(status)
            }
        };
        // A valid certificate gets the milliseconds until expiry. An invalid one with a report
        // gets the indication and sub-indication instead. With no report, both stay unset.
        if (commit.SignerCertStatus.IsValid)
        {
            commit.SignerCertStatus.TimeToExpireMs = TimeLeft(signer.Certificate);
        }
        else if (status != null)
        {
            commit.SignerCertStatus.ReasonInvalidity = status.Indication + " (" + status.SubIndication +")";
        }
        Log.Debug("Wykonano poprawną pieczęć.");
        return commit;
    }

    //----------------------------------------------------------------------
    private bool StatusOfCertificate(CertificateReport? report)
    //----------------------------------------------------------------------
    {
        // Only Validation equal to 0 counts as valid. A null report maps to -1 and gives false.
        int val = report?.Validation ?? -1;
        return val == 0;
    }

    //----------------------------------------------------------------------
    private long TimeLeft(X509Certificate cert)
    //----------------------------------------------------------------------
    {
        DateTime notAfter = cert.NotAfter;
        // UTC, as the certificate's NotAfter; not the injected Clock.
        DateTime today = DateTime.UtcNow;

        // For example, a NotAfter exactly one day ahead gives 86,400,000 ms. A certificate already
        // expired gives -1.
        if (notAfter > today)
            return Convert.ToInt64((notAfter-today).TotalMilliseconds);
        
        return -1;
    }
}
