// Stands in for nsoftware.SecureBlackbox.Certificate from the commercial library SecureBlackbox (not to be
// had): an X.509 certificate loaded from DER or PEM bytes (003 CertificateVerification, HashDiger,
// PadesToBeSigned). Only the members those callers use; parsing is done with BouncyCastle and needs no
// licence.
using System;
using Org.BouncyCastle.X509;

namespace nsoftware.SecureBlackbox
{
    public class Certificate
    {
        private readonly X509Certificate _cert;

        public Certificate(byte[] data, int offset, int count)
        {
            byte[] blob = new byte[count];
            Array.Copy(data, offset, blob, 0, count);
            _cert = new X509CertificateParser().ReadCertificate(blob)
                    ?? throw new ArgumentException("No certificate in the data");
        }

        /// <summary>
        /// The certificate in DER
        /// </summary>
        public byte[] Bytes => _cert.GetEncoded();

        /// <summary>
        /// The subject distinguished name
        /// </summary>
        public string Subject => _cert.SubjectDN.ToString();
    }
}
