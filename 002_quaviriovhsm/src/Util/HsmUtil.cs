/*
 * Convenience wrappers over IVhsm, IToken and IPkcs11 that remove tokens in bulk, list slots, and
 * list the certificate chain held in a token.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using quavirio.vhsm;
using quavirio.vhsm.Hsm;

namespace quavirio.vhsm.Util
{

    /// <summary>
    /// Metody narzedziowe
    /// </summary>
    static class HsmUtil
    {

        public static int DeleteAllSlots(IVhsm p11, int limit = 100)
        {
            // Lists up to limit tokens and deletes each in turn. The returned count is how many
            // tokens were listed; tokens that GetTokens does not return for this limit are left
            // untouched.
            IList<IToken> slots = p11.GetTokens(limit);
            foreach (IToken slot in slots)
            {
                p11.DeleteToken(slot);
            }
            return (slots.Count);
        }

        /// <summary>
        /// Pobierz certyfikaty z lancucha certyfikatu posiadanego w danym tokenie
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static IList<X509CertificateEntry> ShowAllCertsOnToken(IToken token)
        {
            IList<X509CertificateEntry> certs = new List<X509CertificateEntry>();
            // GetCertificate is called without a hash, and the chain of the certificate it returns
            // is wrapped entry by entry.
            IList<X509Certificate> chain = token.GetChain(token.GetCertificate());

            foreach (X509Certificate cert in chain)
            {
                X509CertificateEntry x509CertEntry = new X509CertificateEntry(cert);
                certs.Add(x509CertEntry);
            }

            return certs;
        }

        public static IList<Slot11> ShowAllSlots(IPkcs11 p11)
        {
            IList<Slot11> slots = p11.GetSlots();
            return slots;
        }

    }
}
