/*
 * Collects the qualified CA certificates published in EU trusted lists. It downloads the list of
 * lists from LotlAddress, picks one national list location or all of them, then downloads each
 * national list and takes the certificate bytes for the chosen range. Each public method fetches
 * the list of lists again through LOTList.GetInstance. GetCountryQcCaCertificatesX509 only parses
 * the arrays returned by GetCountryQcCaCertificates.
 */
using obderex.dss.eidas;
using obderex.dss.Utils;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace obderex.dss
{
    public class DssCertificate
    {
        public string LotlAddress { get; private set; }
        /// <summary>
        /// A null address falls back to LOTList.DEF_LOTL. The string becomes a Uri only when a
        /// method runs, so a malformed address fails there.
        /// </summary>
        public DssCertificate(string lotlAddress = null)
        {
            LotlAddress = lotlAddress ?? LOTList.DEF_LOTL;
        }

        public async Task<Dictionary<string, string>> GetAllTslUris()
        {
            var lotl = await LOTList.GetInstance(new Uri(LotlAddress));
            return lotl.GetTSListsUri();
        }

        public async Task<string> GetCountryTslUri(string country = null)
        {
            var lotl = await LOTList.GetInstance(new Uri(LotlAddress));
            // Returns null when the list of lists has no XML pointer for the country.
            return lotl.GetTSListUri(country)?.Value;
        }
        public enum CertificatesRange
        {
            ALL = 0,
            ROOT = 1,
            INTERMIDIATE = 2,
            Valid = 3,
            /// <summary>
            /// All is an alias with value 0, so it and ALL both reach the default branch below.
            /// </summary>
            All = ALL,
        }
        public async Task<IEnumerable<X509Certificate>> GetCountryQcCaCertificatesX509(string country, CertificatesRange range = CertificatesRange.ALL)
        {
            var byteCerts = await GetCountryQcCaCertificates(country, range);
            return DssUtils.CertsBytesToObject(byteCerts);
        }

        public async Task<IEnumerable<byte[]>> GetCountryQcCaCertificates(string country, CertificatesRange range = CertificatesRange.ALL)
        {
            var lotl = await LOTList.GetInstance(new Uri(LotlAddress));
            Dictionary<string, string> tslUris;
            // Only null or exactly "EU", compared case-sensitively here, selects every national
            // list.
            if (country == null || string.Equals(country, "EU", StringComparison.InvariantCulture))
            {
                tslUris = lotl.GetTSListsUri();
            }
            else
            {
                // A country with no XML pointer throws for the whole call rather than returning an
                // empty sequence.
                var tsl1 = lotl.GetTSListUri(country) ?? throw new ApplicationException("Nie może być null");
                tslUris = new Dictionary<string, string>()
                {
                    { tsl1.Key, tsl1.Value } 
                };
            }
            IEnumerable<byte[]> allCerts = Enumerable.Empty<byte[]>();
            foreach (var uri in tslUris)
            {
                TSList tsl;
                try
                {
                     tsl = await TSList.GetInstance(new Uri(uri.Value));
                }
                catch 
                {
                    continue;
                }
                IEnumerable<byte[]> certs;
                switch(range)
                {
                    case CertificatesRange.ROOT:
                        certs = tsl.GetQRootCertificates();
                        break;
                    case CertificatesRange.INTERMIDIATE:
                        certs = tsl.GetQIntermidiateCertificates();
                        break;
                    case CertificatesRange.Valid:
                        certs = tsl.GetQValidCertificates();
                        break;
                    default:
                        certs = tsl.GetQAllCertificates();
                        break;
                }
                // Concat keeps dictionary order, so the certificates of earlier entries come
                // first.
                allCerts = allCerts.Concat(certs);
            }
            return allCerts;
        }
    }
}
