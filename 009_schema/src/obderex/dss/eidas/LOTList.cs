/*
 * Loads ETSI trusted lists over HTTP and turns them into provider, service and certificate data.
 * TSList.GetInstance downloads one list and deserializes it into TrustStatusListType.
 * GetTSProviders flattens its providers and services, and the Q certificate methods filter those
 * services by type and status. LOTList wraps the list of lists: it reads the pointers to national
 * lists keyed by territory. Its GetTSProviders override downloads every national list and merges
 * their providers, so the certificate methods called on a LOTList span all listed countries.
 */
using obderex.dss.Utils;
using schema2016;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace obderex.dss.eidas
{
    public class LOTList : TSList
    {
        /// <summary>
        /// Read once when the type is initialized. The DSS_LOTL_URL environment variable overrides
        /// the built-in address.
        /// </summary>
        public static readonly string DEF_LOTL = Environment.GetEnvironmentVariable("DSS_LOTL_URL") ?? @"https://ec.europa.eu/tools/lotl/eu-lotl.xml";
        TrustStatusListType _tsp;
        /// <summary>
        /// Private, so instances come only from GetInstance. The base constructor reads the
        /// territory, so a null list throws there.
        /// </summary>
        private LOTList(TrustStatusListType tsp):
            base(tsp)
        {
            _tsp = tsp;   
        }

        public static async Task<LOTList> GetInstance(Uri lotl = null)
        {
            if(lotl == null)
            {
                lotl = new Uri(DEF_LOTL);
            }
            using(HttpClient httpClient = new HttpClient())
            {
                // A non-success HTTP status throws from GetStringAsync. A document that does not
                // deserialize to TrustStatusListType becomes null through the as cast, then fails
                // in the base constructor.
                var xml = await httpClient.GetStringAsync(lotl);
                var serializer = new XmlSerializer(typeof(TrustStatusListType));
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    object o = serializer.Deserialize(reader);
                    return new LOTList(o as TrustStatusListType);
                }
            }
        }

        public async Task<TSList> GetTSList(string country)
        {
            // Nullable.Value below throws InvalidOperationException when the country has no XML
            // pointer.
            var res = GetTSListUri(country);
            var tsp = await TSList.GetInstance(new Uri(res.Value.Value));
            return tsp;
        }

        public KeyValuePair<string, string>? GetTSListUri(string country)
        {
            Dictionary<string, string> tsUris = getTsUris(country);
            KeyValuePair<string, string>? ret = null;
            if (tsUris != null && tsUris.Any())
            {
                // Each entry overwrites ret, so the last one wins. A specific country yields at
                // most one entry; null or EU yields all entries, and only the last is returned.
                foreach (var item in tsUris)
                {
                    ret = new KeyValuePair<string, string>(item.Key, item.Value);
                }
            }
            return ret;

        }

        public Dictionary<string, string> GetTSListsUri()
        {
            return getTsUris();
        }

        /// <summary>
        /// Null or EU, in any case, keeps every pointer that passes the MIME check. Any other
        /// symbol keeps only pointers whose territory matches it, ignoring case.
        /// </summary>
        private Dictionary<string, string> getTsUris(string countrySymbol = null)
        {
            var info = List.SchemeInformation;
            var sel = info.PointersToOtherTSL;
            var uris = new Dictionary<string, string>();
            foreach (var lotl in sel)
            {
                string country = "";
                bool ok = true;
                var d = lotl.AdditionalInformation;
                foreach (var o in d)
                {
                    XmlElement el = (XmlElement)o;
                    // A pointer with a MimeType element other than the TSL XML type, compared
                    // ignoring case, is dropped. A pointer with no MimeType element stays in.
                    if (el.Name.Contains("MimeType"))
                    {
                        if(!string.Equals(el.InnerText, "application/vnd.etsi.tsl+xml", System.StringComparison.OrdinalIgnoreCase))
                        {
                            ok = false;
                        }
                    }
                    if(el.Name.Contains("SchemeTerritory"))
                    {
                        // With several SchemeTerritory elements, the last one becomes the key.
                        // With none, the key stays empty.
                        country = el.InnerText;
                    }
                }
                if((ok && (countrySymbol == null || string.Equals(countrySymbol, "EU", StringComparison.OrdinalIgnoreCase))) || (ok && string.Equals(countrySymbol, country, StringComparison.OrdinalIgnoreCase)))
                {
                    // Dictionary.Add throws ArgumentException when two kept pointers share a
                    // territory.
                    uris.Add(country, lotl.TSLLocation);
                }
                
            }
            return uris;
        }

        public override IEnumerable<TSProvider> GetTSProviders()
        {
            Dictionary<string, string> tsUris = GetTSListsUri();
            Collection<TSProvider> providers = new Collection<TSProvider>();
            foreach (var item in tsUris)
            {
                // Blocks on each download in turn, so one failing list makes this whole call throw
                // from GetResult.
                var prSingle = TSList.GetInstance(new Uri(item.Value)).GetAwaiter().GetResult().GetTSProviders();
                foreach(var provider in prSingle)
                {
                    providers.Add(provider);
                }
            }
            return providers;
        }
    }

    public class TSList
    {
        private TrustStatusListType _tsl;
        public TrustStatusListType List { 
            get => _tsl;
            private set => _tsl = value;
        }
        public string Country { get; private set; }
        protected TSList(TrustStatusListType tsl)
        {
            _tsl = tsl;
            // The list's own territory code, used below to pick provider and service names by
            // language tag.
            this.Country = tsl.SchemeInformation.SchemeTerritory;
        }

        public static async Task<TSList> GetInstance(Uri tsl)
        {
            tsl = tsl ?? throw new ArgumentNullException("Uri");
            using (HttpClient httpClient = new HttpClient())
            {
                var xml = await httpClient.GetStringAsync(tsl);
                var serializer = new XmlSerializer(typeof(TrustStatusListType));
                using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                {
                    object o = serializer.Deserialize(reader);
                    return new TSList(o as TrustStatusListType);
                }
            }
        }

        public virtual IEnumerable<TSProvider> GetTSProviders()
        {
            var providers = _tsl.TrustServiceProviderList ?? Array.Empty<TSPType>();
            Collection<TSProvider> tSProviders = new Collection<TSProvider>();
            foreach (var provider in providers)
            {
                TSProvider prov = new TSProvider() { Country = this.Country };
                var info = provider.TSPInformation;
                // A name is taken when its lang equals Country ignoring case, for example lang pl
                // on a PL list. The last match wins, and with no match Name is not assigned here.
                foreach(var name in info.TSPName)
                {
                    if(string.Equals(name.lang, Country, StringComparison.OrdinalIgnoreCase))
                    {
                        prov.Information.Name = name.Value;
                    }
                }
                // Only the first trade name is used, and a missing trade name list gives null.
                prov.Information.TradeName = info?.TSPTradeName?[0].Value;
                foreach (var service in provider.TSPServices)
                {
                    TSPService tService = new TSPService() { ServiceType = service.ServiceInformation.ServiceTypeIdentifier, ServiceStatus = service.ServiceInformation.ServiceStatus };
                    foreach(var name in service.ServiceInformation.ServiceName)
                    {
                        if(string.Equals(Country, name.lang, StringComparison.OrdinalIgnoreCase))
                        {
                            tService.ServiceName = name.Value;
                        }
                    }
                    if(service?.ServiceInformation?.ServiceSupplyPoints?.ServiceSupplyPoint != null)
                    {
                        AttributedNonEmptyURIType[] supply = service.ServiceInformation.ServiceSupplyPoints.ServiceSupplyPoint;
                        // This loop keeps only the first supply point. The identity loop below
                        // keeps only the first X509Certificate choice.
                        foreach(var szHilfstruppe in supply)
                        {
                            tService.ServiceSupplay = szHilfstruppe.Value;
                            break;
                        }
                    }
                    if (service?.ServiceInformation?.ServiceDigitalIdentity != null)
                    {
                        foreach(var temp in service.ServiceInformation.ServiceDigitalIdentity)
                        {
                            var x509cert = temp;
                            if(x509cert.ItemElementName == ItemChoiceType.X509Certificate)
                            {
                                // If Item is not a byte array, as yields null and the break still
                                // ends the search.
                                tService.X509Cert = x509cert.Item as byte[];
                                break;
                            }
                        }
                    }
                    prov.Services.Add(tService);
                }
                tSProviders.Add(prov);
            }
            return tSProviders;
        }


        public IEnumerable<byte[]> GetQAllCertificates()
        {
            return getCertyficatesForProvider(new string[] { TSProvider.CA_QC, TSProvider.RootCA_QC });
        }

        public IEnumerable<byte[]> GetQRootCertificates()
        {
            return getCertyficatesForProvider(new string[] { TSProvider.RootCA_QC });
        }

        public IEnumerable<byte[]> GetQIntermidiateCertificates()
        {
            return getCertyficatesForProvider(new string[] { TSProvider.CA_QC });
        }

        public IEnumerable<byte[]> GetQValidCertificates()
        {
            return getCertyficatesForProvider(new string[] { TSProvider.CA_QC, TSProvider.RootCA_QC }, TSProvider.Granted);
        }

        protected IEnumerable<byte[]> getCertyficatesForProvider(string[] types, string status = null)
        {
            // The outer loop runs over types, so results are grouped by type in the given order:
            // GetQAllCertificates returns all CA_QC certificates before the RootCA_QC ones.
            // Duplicates are not removed.
            Collection<byte[]> certs = new Collection<byte[]>();
            // Virtual call: on a LOTList instance this downloads every national list.
            var prov = GetTSProviders();
            foreach (var type in types)
            {
                foreach (var curr in prov)
                {
                    foreach(var service in curr.Services)
                    {
                        // Type and status are compared case-sensitively. A null status accepts any
                        // status, and services without a certificate are skipped below.
                        if(string.Equals(service.ServiceType, type) && (status == null || string.Equals(service.ServiceStatus, status)))
                        {
                            if(service.X509Cert != null)
                            {
                                certs.Add(service.X509Cert);
                            }
                        }
                    }
                }
            }
            return certs;
        }
    }
}
