using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using quavirio.vhsm;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;

namespace quavirio.vhsm.Util
{
    /// <summary>
    /// Static helpers for certificate chains, PEM conversion, conversion to store entries and
    /// validity checks.
    /// </summary>
    public static class Certs
    {

        /// <summary>
        /// Sortuj luncuh w ten sposob zapwelnic dowodnie wszytskie query strom
        /// o nastpenjujcego nastepnika. W wnyiku bedize lncuch od ost
        /// ostatniego a do pierszego
        /// </summary>
        /// <param name="certs"></param>
        /// <returns></returns>
        public static IList<X509Certificate> Sort(IList<X509Certificate> certs)
        {
            // Sorts in place when the caller passes a List, so the caller's list is reordered.
            List<X509Certificate> res = certs as List<X509Certificate>;
            if (res == null)
            {
                res = new List<X509Certificate>(certs);
            }
            // The chain is walked from a leaf (a certificate that issued none of the others) up
            // through its issuers; certificates of other chains follow the same way.
            List<X509Certificate> rest = new List<X509Certificate>(res);
            res.Clear();
            while (rest.Count > 0)
            {
                X509Certificate cert = rest.FirstOrDefault(c => !rest.Any(o => o != c && isIssuer(c, o))) ?? rest[0];
                while (cert != null)
                {
                    res.Add(cert);
                    rest.Remove(cert);
                    X509Certificate current = cert;
                    cert = rest.FirstOrDefault(o => isIssuer(o, current));
                }
            }
            return (res);
        }

        private static bool isIssuer(X509Certificate issuer, X509Certificate cert)
        {
            return cert.IssuerDN.Equals(issuer.SubjectDN) && !cert.SubjectDN.Equals(cert.IssuerDN);
        }

        public static bool Verify(X509Certificate cert, AsymmetricKeyParameter key)
        {
            try
            {
                // Any failure, whether a bad signature or an unsupported key, is reported as false
                // rather than thrown.
                cert.Verify(key);
                return true;
            } catch
            {
                return false;
            }
        }


        /// <summary>
        /// Konwersja certyfiaktu do postaci PEM.
        /// Mozna je zapszyac na dysk w postacj pem
        /// <br> UWAGA: Bez wysc ten certyfiakt jest w postaci TBSign.
        /// </summary>
        /// <param name="certificate"></param>
        /// <returns></returns>
        public static byte[] ToPem(X509Certificate certificate)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (StreamWriter sw = new StreamWriter(ms))
                {
                    PemWriter pemWriter = new PemWriter(sw);
                    pemWriter.WriteObject(certificate);
                    // Flush before ToArray, or the buffered PEM text would not have reached the
                    // MemoryStream yet.
                    sw.Flush();
                    byte[] pem = ms.ToArray();
                    return (pem);
                }
            }
        }


        public static X509Certificate FromPem(byte[] pem)
        {
            TextReader textReader = new StringReader(Encoding.ASCII.GetString(pem));
            PemReader pemReader = new PemReader(textReader);
            // The result is null when the first PEM object is not a certificate.
            X509Certificate certificate = pemReader.ReadObject() as X509Certificate;
            return (certificate);
        }

        /// <summary>
        /// Zwraca sposob paddingu. DOmyslnie przyjmij padding jako PKCS1, INNE wartosi wzystkim 
        /// innym parametrom sprawia wybor PSS w trybie RSA.
        /// </summary>
        /// <param name="padding"></param>
        /// <returns></returns>
        public static RSASignaturePadding parsePadding(string padding)
        {
            // Only "PSS", in any case, selects PSS; every other value, including null, gives
            // PKCS#1.
            return String.Compare("PSS", padding, true) == 0 ? RSASignaturePadding.Pss : RSASignaturePadding.Pkcs1;
        }

        public static IList<Object> toList(X509Certificate[] obs)
        {
            IList<Object> chainAsObject = new List<Object>();
            foreach (X509Certificate cert in obs)
            {
                chainAsObject.Add(cert);
            }
            return chainAsObject;
        }

        public static Object[] ToArray(IList<Object> obs)
        {
            Object[] arr = new Object[obs.Count];
            int i = 0;

            foreach (Object cert in obs)
            {
                arr[i++] = cert;
            }
            return arr;
        }

        public static IList<X509CertificateEntry> ToCertEntries(IList<X509Certificate> certs)
        {
            IList<X509CertificateEntry> r = new List<X509CertificateEntry>();

            foreach (X509Certificate cert in certs)
            {
                r.Add(new X509CertificateEntry(cert));
            }
            return r;
        }

        public static X509CertificateEntry[] ToCertEntries(X509Certificate[] certs)
        {
            X509CertificateEntry[] r = new X509CertificateEntry[certs.Length];
            for (int i = 0; i < certs.Length; i++)
            {
                r[i] = new X509CertificateEntry(certs[i]);
            }
            return (r);
        }

        public static bool IsOutDated(X509Certificate cert)
        {
            DateTime now = DateTime.Now;
            // Compared in local time; true both before NotBefore and after NotAfter, so
            // not-yet-valid certificates also count as outdated.
            return (cert.NotBefore > now || now > cert.NotAfter);
        }

    }
}
