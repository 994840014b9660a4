using Org.BouncyCastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;

namespace quavirio.vhsm.Util
{
    /// <summary>
    /// Klasa opakowuje obiektu X509Certificate. 
    /// Pozwala operowac na zwiazanch z certyfkatem elementach jak 
    /// numer seryjny itd. Umozliwia atkze porują³rwnaie dwu
    /// certyfikatow..
    /// </summary>
    public class CertificateWrapper
    {

        private X509Certificate _cert;


        public CertificateWrapper(X509Certificate x509)
        {
            _cert = x509;
        }

        /// <summary>
        /// Pobierz wartosc rozszerzenia X509v3 Subject Key Identifier
        /// See : RFC 5280 4.2.1.2
        /// </summary>
        /// <returns></returns>
        public byte[] GetSubjectKeyInfo()
        {
            // Null when the certificate has no Subject Key Identifier extension; null is then
            // returned.
            Asn1OctetString keyInfo = _cert.GetExtensionValue(X509Extensions.SubjectKeyIdentifier);
            if (keyInfo == null)
                return null;
            // Returns the DER-encoded extension value, including its OCTET STRING wrapper, not the
            // bare key identifier.
            return keyInfo.GetDerEncoded();
        }

    }
}
