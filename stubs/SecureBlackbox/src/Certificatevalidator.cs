// Stands in for nsoftware.SecureBlackbox.Certificatevalidator from the commercial library SecureBlackbox
// (not to be had): the chain validator 003 CertificateVerification drives. Only the members that caller
// uses. Validation is a licensed operation: Validate refuses it (LicenseException), so the results stay
// unset. The settings and certificate lists before it are kept as given.
using System;

namespace nsoftware.SecureBlackbox
{
    public class Certificatevalidator
    {
        private readonly ComponentConfig _config = new ComponentConfig();

        public string RuntimeLicense { get; set; }

        public CertificatevalidatorRevocationChecks RevocationCheck { get; set; }

        public bool CacheValidationResults { get; set; }

        public bool UseDefaultTSLs { get; set; }

        public CertificateList TrustedCertificates { get; } = new CertificateList();

        public CertificateList KnownCertificates { get; } = new CertificateList();

        /// <summary>
        /// The certificate to validate
        /// </summary>
        public Certificate Certificate { get; set; }

        /// <summary>
        /// 0 valid, 1 valid but untrusted, 2 invalid, 3 cannot be established
        /// </summary>
        public int ChainValidationResult { get; private set; }

        /// <summary>
        /// Bit set of the reasons behind ChainValidationResult
        /// </summary>
        public int ChainValidationDetails { get; private set; }

        public CertificateList UsedCertificates { get; } = new CertificateList();

        public string ValidationLog { get; private set; } = string.Empty;

        public QualifiedInfo QualifiedInfo { get; } = new QualifiedInfo();

        public string Config(string configurationString)
        {
            return _config.Config(configurationString);
        }

        /// <summary>
        /// Validates Certificate. Licensed: refused.
        /// </summary>
        public int Validate()
        {
            Licensing.Refuse(nameof(Certificatevalidator), RuntimeLicense);
            return ChainValidationResult;
        }
    }

    public enum CertificatevalidatorRevocationChecks
    {
        crcAnyOCSPOrCRL
    }

    /// <summary>
    /// Trusted-list information on the validated certificate (only reported as text by the caller)
    /// </summary>
    public class QualifiedInfo
    {
        public string Address { get; set; }
        public string CustomTSLs { get; set; }
        public string InformationURI { get; set; }
        public string Languages { get; set; }
        public string NextUpdate { get; set; }
        public string Provider { get; set; }
        public string Qualified { get; set; }
        public string Qualifiers { get; set; }
        public string ServiceName { get; set; }
        public string ServiceTypeId { get; set; }
        public string Source { get; set; }
        public string Status { get; set; }
        public string TradeName { get; set; }
        public string UseDefaultTSLs { get; set; }
        public string DownloadLog { get; set; }
        public string ValidationLog { get; set; }
    }

    public class CertificatevalidatorNotificationEventArgs : EventArgs
    {
        public string EventID { get; set; }

        public string EventParam { get; set; }
    }
}
