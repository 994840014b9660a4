/*
 * Picks certificates out of a list using the criteria set on its properties. A digest in Hash
 * takes priority: the first certificate whose DER encoding hashes to it is returned alone. Without
 * a usable digest, each certificate scores one point for each matching serial, issuer, subject or
 * first CN. BestCertificates then returns the certificates tied for the top score.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.X509;
using System.Linq;

namespace quavirio.vhsm.Util
{

    /// <summary>
    /// Jako agruneiy przyjmuje sie
    /// 
    /// subject
    /// serial
    /// issuer
    /// cn
    /// s- jest catego cert.subject
    /// 
    /// Przyjmuja wartsoci tylke nie rowne null
    /// </summary>
    class HsmCertificateSelector
    {

        public byte[] Hash { get; set; }
        public X509Name Subject { get; set; }

        public BigInteger SerialNumber { get; set; }

        public X509Name Issuer { get; set; }

        public string Cn { get; set; }


        /// <summary>
        /// Metoda wykorzystuje wczesniej zdefiniowane wlasnoci do znalezienai
        /// pozadanego certyfikatu. Im wiecej parerorv sie pokrywa tym lepiej.
        /// Jedziosc akceptwal¹ jest potega 2^n gdzie n jest lciczba parmetrow
        /// spelniajacyc.
        /// </summary>
        /// <param name="certs"></param>
        /// <returns></returns>
        public IList<X509Certificate> FindMatchCerts(IList<X509Certificate> certs)
        {
            // The digest length picks the algorithm. A null Hash, or one of unsupported length,
            // throws here and is cleared, so the selector falls back to scoring and the property
            // stays null afterward.
            HashAlgorithmName hashAlgorithmName = default;
            try
            {
                hashAlgorithmName = AlgorithmUtil.DetectHashAlgorithmName(Hash);
            }
            catch
            {
                Hash = null;
            }

            Dictionary<X509Certificate, int> choose = new Dictionary<X509Certificate, int>(certs.Count);
            IList<X509Certificate> matchedCerts = new List<X509Certificate>();

            foreach (X509Certificate cert in certs)
            {
                // Listing the same certificate twice makes this Add throw.
                choose.Add(cert, 0);

                if (Hash != null)
                {
                    // The full DER encoding is hashed, so a 32-byte Hash is compared against the
                    // SHA-256 of each certificate.
                    byte[] h = AlgorithmUtil.ComputeHash(cert.GetEncoded(), hashAlgorithmName);
                    if (h.SequenceEqual(Hash))
                    {
                        matchedCerts.Clear();
                        matchedCerts.Add(cert);
                        return matchedCerts;
                    }
                }
                else
                {
                    // Criteria left null add nothing; a certificate matching both serial and
                    // issuer scores 2.
                    if (SerialNumber != null)
                    {
                        if (cert.SerialNumber.Equals(SerialNumber))
                        {
                            choose[cert]++;
                        }
                    }
                    if (Issuer != null && Issuer.Equals(cert.IssuerDN))
                    {
                        choose[cert]++;
                    }
                    if (Subject != null && Subject.Equals(cert.SubjectDN))
                    {
                        choose[cert]++;
                    }
                    if (Cn != null)
                    {
                        // Only the first CN of the subject is compared; a subject with no CN does
                        // not match.
                        if (Cn.Equals(cert.SubjectDN.GetValueList(X509Name.CN).Cast<string>().FirstOrDefault()))
                        {
                            choose[cert]++;
                        }
                    }
                }
            }
            // When Hash was set and nothing matched, every score is zero here and the result is an
            // empty list.
            return BestCertificates(choose);
        }

        /// <summary>
        /// Returns every certificate sharing the highest nonzero score: scores A=2, B=2 and C=1
        /// give [A, B]. If all scores are 0, for example because no criteria were set, the list is
        /// empty.
        /// </summary>
        private IList<X509Certificate> BestCertificates(Dictionary<X509Certificate, int> choose)
        {            
            int maxmatch = 0;
            IList<X509Certificate> matchedCerts = new List<X509Certificate>();
                                   
            foreach (KeyValuePair<X509Certificate, int> val in choose)
            {
                if (val.Value == 0)
                {
                    continue;
                }

                else if (val.Value > maxmatch)
                {
                    maxmatch = val.Value;
                    matchedCerts.Clear();
                    matchedCerts.Add(val.Key);
                }
                else if (val.Value == maxmatch)
                {
                    matchedCerts.Add(val.Key);
                }
            }
            return matchedCerts;
        }

    }
}
