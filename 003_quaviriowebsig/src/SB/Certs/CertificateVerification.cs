/*
 * Wraps a SecureBlackbox Certificatevalidator that is set up for OCSP or CRL revocation checks and
 * default trust lists, converting BouncyCastle certificates to and from the library's form.
 * Callers add trust anchors and intermediate CAs, then call Validate, and afterwards read the
 * outcome through GetGeneralResult, GetDetailedResult, GetAnalysedCertificates and the log
 * getters. Each of these reads the validator state left by the last validation. The two result
 * getters also keep the codes and their CVResult descriptions in properties.
 */
using Org.BouncyCastle.X509;
using obderex.dss;
using nsoftware.SecureBlackbox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace quavirio.websig.SB.Certs
{
    public class CertificateVerification
    {
        /// <summary>
        /// A single validator is reused by every call, so trusted and known certificates added
        /// earlier stay in place across validations.
        /// </summary>
        private Certificatevalidator _cv;

        public int GeneralResult { get; private set; }
        public string GeneralResultDescription { get; private set; } = "";
        public int DetailedResult { get; private set; }
        public string DetailedResultDescription { get; private set; } = "";

        public CertificateVerification()
        {
            // Revocation may be proven by either an OCSP response or a CRL, and cached results let
            // repeated validations of the same certificates reuse earlier outcomes.
            _cv = new Certificatevalidator()
            {
                RuntimeLicense = SBLicense.TheLicense,
                RevocationCheck = CertificatevalidatorRevocationChecks.crcAnyOCSPOrCRL,
                CacheValidationResults = true
            };
            _cv.UseDefaultTSLs = true;
            // These settings are applied once, before any Validate call, so they govern every
            // validation this instance performs.
            _cv.Config("ForceCompleteChainValidationForTrusted=yes");
            _cv.Config("ValidateInvalidCertificates=no");
            _cv.Config("ForceRevocationCheckForRoot=yes");
            _cv.Config("UseMicrosoftCTL=false");
        }

        /// <summary>
        /// Certificates added here become trust anchors, so a chain ending at one of them is
        /// accepted as trusted; the list is only appended to.
        /// </summary>
        public CertificateVerification AddTrustedRootCA(IEnumerable<X509Certificate> trusted)
        {
            CertificateList l = toCertificateList(trusted);
            foreach (Certificate c in l)
            {
                _cv.TrustedCertificates.Add(c);
            }
            return this;
        }

        /// <summary>
        /// Known certificates help build the chain from leaf to root but are not trusted on their
        /// own.
        /// </summary>
        public CertificateVerification AddIntermidiateCA(IEnumerable<X509Certificate> intermidiate)
        {
            CertificateList l = toCertificateList(intermidiate);
            foreach (Certificate c in l)
            {
                _cv.KnownCertificates.Add(c);
            }
            return this;
        }

        public CertificateVerification AddCustomTSLs(IEnumerable<string> tsls)
        {
            string customTslsUrl = string.Empty;
            foreach (string tsl in tsls)
            {
                customTslsUrl += $"{tsl},";
            }
            if (!string.IsNullOrEmpty(customTslsUrl))
            {
                customTslsUrl = customTslsUrl.Substring(0, customTslsUrl.Length - 1);
            }
            return this;
        }

        public int Validate(X509Certificate cert)
        {
            return Validate(cert.GetEncoded());
        }

        /// <summary>
        /// Sets the DER bytes as the target certificate and returns the validator's own result
        /// code; the Get methods below read the outcome of this last call, so they must run after
        /// it.
        /// </summary>
        public int Validate(byte[] der)
        {
            Certificate cert = new Certificate(der, 0, der.Length);
            _cv.Certificate = cert;
            return _cv.Validate();
        }

        /// <summary>
        /// Stores the chain result and its description; a code that is not among GeneralResult's
        /// keys throws KeyNotFoundException from the indexer.
        /// </summary>
        public int GetGeneralResult()
        {
            GeneralResult = (int)_cv.ChainValidationResult;
            GeneralResultDescription = CVResult.GeneralResult[GeneralResult];
            return GeneralResult;
        }
        /// <summary>
        /// Zero matches only the success entry; set flags without a table entry add nothing, and
        /// entries appear in dictionary enumeration order, separated by "; ".
        /// </summary>
        public int GetDetailedResult()
        {
            DetailedResult = _cv.ChainValidationDetails;
            // ChainValidationDetails is a bit set: a value combining several flags, such as 2|8=10,
            // is described by the entries of its set bits.
            DetailedResultDescription = string.Join("; ", CVResult.DetailedResult.Where(r => r.Key == DetailedResult || (r.Key & DetailedResult) != 0).Select(r => r.Value));
            return DetailedResult;
        }

        /// <summary>
        /// Converts every certificate the last validation used back to BouncyCastle form through
        /// its encoded bytes, returning a fresh collection on each call.
        /// </summary>
        public IEnumerable<X509Certificate> GetAnalysedCertificates()
        {
            CertificateList cl = _cv.UsedCertificates;
            Collection<X509Certificate> bcl = new Collection<X509Certificate>();
            foreach (Certificate? c in cl)
            {
                X509Certificate x = new X509Certificate(c.Bytes);
                bcl.Add(x);
            }
            return bcl;
        }

        public string GetValidationLog()
        {
            return _cv.ValidationLog;
        }

        /// <summary>
        /// Formats each QualifiedInfo property on its own labelled, tab-indented line, followed by
        /// the download and validation logs between asterisk rulers.
        /// </summary>
        public string GetQualifiedInfo()
        {
            string report = $"QualifiedInfo:"
                + $"\n\n>>>>>> Address:\n\t{_cv.QualifiedInfo.Address}"
                + $"\n>>>>>> CustomTSLs:\n\t{_cv.QualifiedInfo.CustomTSLs}"
                + $"\n>>>>>> InformationURI:\n\t{_cv.QualifiedInfo.InformationURI}"
                + $"\n>>>>>> Languages:\n\t{_cv.QualifiedInfo.Languages}"
                + $"\n>>>>>> NextUpdate:\n\t{_cv.QualifiedInfo.NextUpdate}"
                + $"\n>>>>>> Provider:\n\t{_cv.QualifiedInfo.Provider}"
                + $"\n>>>>>> Qualified:\n\t{_cv.QualifiedInfo.Qualified}"
                + $"\n>>>>>> Qualifiers:\n\t{_cv.QualifiedInfo.Qualifiers}"
                + $"\n>>>>>> ServiceName:\n\t{_cv.QualifiedInfo.ServiceName}"
                + $"\n>>>>>> ServiceTypeId:\n\t{_cv.QualifiedInfo.ServiceTypeId}"
                + $"\n>>>>>> Source:\n\t{_cv.QualifiedInfo.Source}"
                + $"\n>>>>>> Status:\n\t{_cv.QualifiedInfo.Status}"
                + $"\n>>>>>> TradeName:\n\t{_cv.QualifiedInfo.TradeName}"
                + $"\n>>>>>> UseDefaultTSLs:\n\t{_cv.QualifiedInfo.UseDefaultTSLs}"
                + $"\n\n*****************\nDownloadLog:\n\n{_cv.QualifiedInfo.DownloadLog}***************"
                + $"\n\n\n*****************\nValidationLog:\n\n{_cv.QualifiedInfo.ValidationLog}***************\n";
            return report;
        }

        /// <summary>
        /// Re-encodes each BouncyCastle certificate to DER and parses it as a SecureBlackbox
        /// certificate, keeping the input order.
        /// </summary>
        private CertificateList toCertificateList(IEnumerable<X509Certificate> certs)
        {
            CertificateList l = new CertificateList();
            foreach (X509Certificate cert in certs)
            {
                byte[] der = cert.GetEncoded();
                Certificate c = new Certificate(der, 0, der.Length);
                l.Add(c);
            }
            return l;
        }
        private void OnNotificationHandler(object sender, CertificatevalidatorNotificationEventArgs e)
        {
            if (string.Equals("DownloadTSL", e.EventID, StringComparison.OrdinalIgnoreCase))
            {
                downloadTsl(e.EventParam).GetAwaiter().GetResult();
            }
        }

        private async Task downloadTsl(string url)
        {
            DssCertificate dss = new DssCertificate(null);
            string tsl = await dss.GetCountryTslUri("PL");
            IEnumerable<byte[]> trusted = await dss.GetCountryQcCaCertificates("PL", DssCertificate.CertificatesRange.All);
            AddTrustedRootCA(certsBytesToObject(trusted));
        }

        /// <summary>
        /// Parses each byte array as a BouncyCastle certificate, keeping the input order.
        /// </summary>
        private IEnumerable<X509Certificate> certsBytesToObject(IEnumerable<byte[]> certs)
        {
            Collection<X509Certificate> l = new Collection<X509Certificate>();
            foreach (byte[] c in certs)
            {
                X509Certificate x2 = new X509Certificate(c);
                l.Add(x2);
            }
            return l;
        }
    }
}
