// Stands in for nsoftware.SecureBlackbox.Certificatemanager from the commercial library SecureBlackbox (not
// to be had): 003 PASigner imports the signing certificate (PEM) with it before signing. Only the members
// that caller uses. Loading a certificate needs no licence; it is parsed with BouncyCastle.
namespace nsoftware.SecureBlackbox
{
    public class Certificatemanager
    {
        public string RuntimeLicense { get; set; }

        /// <summary>
        /// The certificate last imported
        /// </summary>
        public Certificate Certificate { get; private set; }

        /// <summary>
        /// Imports a certificate given in PEM or DER; the password is for protected containers, not used here
        /// </summary>
        public void ImportCert(byte[] certBytes, string password)
        {
            Certificate = new Certificate(certBytes, 0, certBytes.Length);
        }
    }
}
