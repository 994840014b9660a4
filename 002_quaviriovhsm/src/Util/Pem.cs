/*
 * Converts certificates, certification requests and CRLs between BouncyCastle objects and PEM
 * bytes. Each writer builds a labelled PemObject and passes it to the private toPem, which renders
 * ASCII text. The readers decode the bytes as ASCII and take the first PEM block, except
 * ReadCerts, which leaves the parsing to BouncyCastle's certificate parser. FromPemListCerts runs
 * ReadCerts once for each input buffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Utilities.IO.Pem;
using Org.BouncyCastle.X509;

namespace quavirio.vhsm.Util
{
    public class Pem
    {
        /// <summary>
        /// Keeps at most one certificate per input buffer, the first one parsed, so later
        /// certificates in a multi-certificate buffer are dropped; a null first element is skipped.
        /// </summary>
        public static IList<X509Certificate> FromPemListCerts(IList<byte[]> pems)
        {
            List<X509Certificate> listCerts = new List<X509Certificate>(pems.Count);
            foreach (byte[] certBytes in pems)
            {
                X509Certificate cert = ReadCerts(certBytes)?[0];
                if (cert != null)
                {
                    listCerts.Add(cert);
                }
            }

            return listCerts;
        }

        /// <summary>
        /// The returned list keeps the parser's order, one element for each certificate found in
        /// the buffer.
        /// </summary>
        public static IList<X509Certificate> ReadCerts(byte[] stream)
        {
            X509CertificateParser parser = new X509CertificateParser();
            ICollection CertList = parser.ReadCertificates(stream);
            List<X509Certificate> retList = new List<X509Certificate>(CertList.Count);
            foreach (var o in CertList)
            {
                retList.Add(o as X509Certificate);
            }

            return retList;
        }

        /// <summary>
        /// PEM blocks are concatenated in chain order with nothing between them; an empty chain
        /// gives an empty array.
        /// </summary>
        public static byte[] WriteCerts(IList<X509Certificate> chain)
        {
            MemoryStream ms = new MemoryStream();

            foreach (X509Certificate cert in chain)
            {
                byte[] pem = ToPem(cert);
                ms.Write(pem, 0, pem.Length);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Only the first PEM block is read and its label is not checked; its content must be a
        /// DER-encoded PKCS#10 request.
        /// </summary>
        public static Pkcs10CertificationRequest ReadCSR(byte[] stream)
        {
            using StringReader sr = new StringReader(Encoding.ASCII.GetString(stream));
            PemReader pemReader = new PemReader(sr);
            Pkcs10CertificationRequest csr = new Pkcs10CertificationRequest(pemReader.ReadPemObject().Content);
            return csr;
        }

        public static byte[] WriteCSR(Pkcs10CertificationRequest p10)
        {
            return ToPem(p10);
        }

        /// <summary>
        /// Like ReadCSR, this reads only the first PEM block, and that block's content must be a
        /// DER-encoded CertificateList.
        /// </summary>
        public static X509Crl ReadCrl(byte[] pem)
        {
            using StringReader sr = new StringReader(Encoding.ASCII.GetString(pem));
            PemReader pemReader = new PemReader(sr);
            CertificateList certificateList = CertificateList.GetInstance(pemReader.ReadPemObject().Content);
            X509Crl crl = new X509Crl(certificateList);

            return crl;
        }

        public static byte[] WriteCrl(X509Crl crl)
        {
            return ToPem(crl);
        }

        public static byte[] ToPem(X509Certificate cert)
        {
            PemObject pemObj = new PemObject("CERTIFICATE", cert.GetEncoded());
            return toPem(pemObj);
        }

        public static byte[] ToPem(Pkcs10CertificationRequest p10)
        {
            PemObject pemObj = new PemObject("CERTIFICATE REQUEST", p10.GetEncoded());
            return toPem(pemObj);
        }

        public static byte[] ToPem(X509Crl crl)
        {
            PemObject pemObj = new PemObject("X509 CRL", crl.GetEncoded());
            return toPem(pemObj);
        }

        private static byte[] toPem(PemObject pemObj)
        {
            StringBuilder sb = new StringBuilder();
            TextWriter tw = new StringWriter(sb);
            PemWriter pemWriter = new PemWriter(tw);

            pemWriter.WriteObject(pemObj);
            // The flush pushes buffered text into the StringBuilder; without it the returned bytes
            // could be cut short.
            pemWriter.Writer.Flush();

            return Encoding.ASCII.GetBytes(sb.ToString());
        }
    }
}
