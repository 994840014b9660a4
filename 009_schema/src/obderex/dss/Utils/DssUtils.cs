/*
 * Converts certificate bytes into BouncyCastle certificate objects. It also reads a certificate's
 * QC statements extension into a list of QCStatement objects for QcStatementUtil to query.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.X509;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace obderex.dss.Utils
{
    public static class DssUtils
    {
        public static IEnumerable<X509Certificate> CertsBytesToObject(IEnumerable<byte[]> certs)
        {
            // Parsing is eager, so every array is decoded before the caller sees any result.
            Collection<X509Certificate> retCerts = new Collection<X509Certificate>();
            foreach (var rawCert in certs)
            {
                var cert = new X509Certificate(rawCert);
                retCerts.Add(cert);
            }
            return retCerts;
        }

        public static IEnumerable<QCStatement> GetQCStatementsIdList(X509Certificate x509Certificate)
        {
            Collection<QCStatement> all = new Collection<QCStatement>();

            Asn1OctetString qStString = x509Certificate.GetExtensionValue(X509Extensions.QCStatements);
            // A certificate without the extension yields an empty collection, not null.
            if (qStString != null)
            {
                Asn1Sequence qStSeq = getAsn1Sequence(qStString.GetOctets());
                for (int i = 0; i < qStSeq.Count; ++i)
                {
                    QCStatement qcs = QCStatement.GetInstance(qStSeq[i]);
                    all.Add(qcs);                        
                }
            }
            return all;
        }
        /// <summary>
        /// Reads only the first ASN.1 object from the extension octets. The cast throws if that
        /// object is not a SEQUENCE.
        /// </summary>
        private static Asn1Sequence getAsn1Sequence(byte[] bytes)
        {
            using (Asn1InputStream aIS = new Asn1InputStream(bytes))
            {
                return (Asn1Sequence)aIS.ReadObject();
            }
        }
    }
}
