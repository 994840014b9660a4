// Stands in for nsoftware.SecureBlackbox.Dcauth from the commercial library SecureBlackbox (not to be had):
// the signing-request processor 003 HashDiger wraps. Only the members that caller uses. Processing a
// request is a licensed operation: ProcessRequest refuses it (LicenseException), so OnSignRequest is never
// raised.
using System;

namespace nsoftware.SecureBlackbox
{
    public class Dcauth
    {
        public string RuntimeLicense { get; set; }

        public string KeyId { get; set; }

        public string KeySecret { get; set; }

        public ExternalCrypto ExternalCrypto { get; } = new ExternalCrypto();

        public event EventHandler<DcauthSignRequestEventArgs> OnSignRequest;

        public Certificate SigningCertificate { get; set; }

        /// <summary>
        /// The signing request to process
        /// </summary>
        public string Input { get; set; }

        /// <summary>
        /// Processes Input. Licensed: refused.
        /// </summary>
        public void ProcessRequest()
        {
            Licensing.Refuse(nameof(Dcauth), RuntimeLicense);
        }
    }

    public class DcauthSignRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The hash to be signed
        /// </summary>
        public byte[] Hash { get; set; }
    }
}
