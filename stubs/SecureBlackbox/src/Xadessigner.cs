// Stands in for nsoftware.SecureBlackbox.Xadessigner from the commercial library SecureBlackbox (not to be
// had): the XAdES signer 003 XadesToBeSigned drives. Only the members that caller uses. Signing is a
// licensed operation: SignExternal refuses it (LicenseException), so OnExternalSign is never raised and
// OutputBytes stays empty. The settings before it are kept as given.
using System;
using System.IO;

namespace nsoftware.SecureBlackbox
{
    public class Xadessigner
    {
        private readonly ComponentConfig _config = new ComponentConfig();

        public string RuntimeLicense { get; set; }

        public ExternalCrypto ExternalCrypto { get; } = new ExternalCrypto();

        public event EventHandler<XadessignerExternalSignEventArgs> OnExternalSign;

        public XadesNewSignature NewSignature { get; } = new XadesNewSignature();

        public Certificate SigningCertificate { get; set; }

        public CertificateList TrustedCertificates { get; set; } = new CertificateList();

        public Stream InputStream { get; set; }

        public byte[] OutputBytes { get; private set; }

        public string Config(string configurationString)
        {
            return _config.Config(configurationString);
        }

        /// <summary>
        /// Adds detached data to be referenced by the signature under the given URI
        /// </summary>
        public void AddDataReference(string uri, byte[] data)
        {
            DataReferences.Add((uri, data));
        }

        internal System.Collections.Generic.List<(string Uri, byte[] Data)> DataReferences { get; } = new();

        /// <summary>
        /// Signs with the signature value from OnExternalSign. Licensed: refused.
        /// </summary>
        public void SignExternal()
        {
            Licensing.Refuse(nameof(Xadessigner), RuntimeLicense);
        }
    }

    /// <summary>
    /// The settings of the signature to be made
    /// </summary>
    public class XadesNewSignature
    {
        public XAdESForms XAdESForm { get; set; }

        public XMLSignatureTypes SignatureType { get; set; }

        public string HashAlgorithm { get; set; }
    }

    public enum XAdESForms
    {
        xafBES
    }

    public enum XAdESVersions
    {
        xav132
    }

    public enum XMLSignatureTypes
    {
        xstDetached,
        xstEnveloped,
        xstEnveloping
    }

    public enum XMLCanonicalizationMethods
    {
        cxcmCanon
    }

    public enum XadessignerRevocationChecks
    {
    }

    public class XadessignerExternalSignEventArgs : EventArgs
    {
        /// <summary>
        /// The data to be signed, in hex
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The hash algorithm, e.g. SHA256
        /// </summary>
        public string HashAlgorithm { get; set; }

        /// <summary>
        /// The signature value, in hex
        /// </summary>
        public string SignedData { get; set; }
    }
}
