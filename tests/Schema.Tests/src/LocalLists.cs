using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using TrustedListPublisher;

namespace Schema.Tests
{
    // The lists the tests publish on the local stand-in publisher: a list of trusted lists (lotl.xml, the
    // one DSS_LOTL_URL names) pointing at the national lists of PL and DE, and lotl-dead.xml whose PL
    // pointer names an address where nothing answers. The certificates are made here.
    // LOTList reads DSS_LOTL_URL once, so each test touches LocalLists before it first uses 009.
    public static class LocalLists
    {
        public const string CA_QC = "http://uri.etsi.org/TrstSvc/Svctype/CA/QC";
        public const string RootCA_QC = "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC";
        const string TSA_QTST = "http://uri.etsi.org/TrstSvc/Svctype/TSA/QTST";
        const string Granted = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted";
        const string Withdrawn = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/withdrawn";

        static readonly XNamespace tsl = "http://uri.etsi.org/02231/v2#";
        static readonly XNamespace ns3 = "http://uri.etsi.org/02231/v2/additionaltypes#";
        static readonly XNamespace xml = XNamespace.Xml;

        public static readonly Publisher Publisher;
        public static readonly Uri Lotl, LotlDead, DeadAddress, TlPl, TlDe;
        public static readonly byte[] RootPl = Cert("CN=NCCert Root PL"), InterPl = Cert("CN=Test QCA PL"),
            OldPl = Cert("CN=Old QCA PL"), TsaPl = Cert("CN=Test TSA PL"), CaDe = Cert("CN=Test QCA DE");

        static LocalLists()
        {
            string folder = Path.Combine(Path.GetTempPath(), "schema-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Publisher = new Publisher(folder);
            Lotl = Publisher.Address("lotl.xml");
            LotlDead = Publisher.Address("lotl-dead.xml");
            TlPl = Publisher.Address("tl-pl.xml");
            TlDe = Publisher.Address("tl-de.xml");
            using (var probe = new Publisher(folder))
            {
                DeadAddress = probe.Address("tl-pl.xml");
            }

            List("PL", null,
                Provider("PL", "Narodowe Centrum Certyfikacji", Service("PL", RootCA_QC, "NCCert", Granted, RootPl)),
                Provider("PL", "Test Centrum", Service("PL", CA_QC, "Test QCA", Granted, InterPl),
                    Service("PL", CA_QC, "Old QCA", Withdrawn, OldPl), Service("PL", TSA_QTST, "Test TSA", Granted, TsaPl)))
                .Save(Path.Combine(folder, "tl-pl.xml"));
            List("DE", null, Provider("DE", "Test Anbieter", Service("DE", CA_QC, "Test QCA DE", Granted, CaDe)))
                .Save(Path.Combine(folder, "tl-de.xml"));
            List("EU", new[] { Pointer("PL", TlPl, "application/vnd.etsi.tsl+xml"),
                    Pointer("PL", Publisher.Address("tl-pl.pdf"), "application/pdf"),
                    Pointer("DE", TlDe, "application/vnd.etsi.tsl+xml") })
                .Save(Path.Combine(folder, "lotl.xml"));
            List("EU", new[] { Pointer("PL", DeadAddress, "application/vnd.etsi.tsl+xml") })
                .Save(Path.Combine(folder, "lotl-dead.xml"));

            Environment.SetEnvironmentVariable("DSS_LOTL_URL", Lotl.ToString());
        }

        static byte[] Cert(string subject)
        {
            using (var key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                var req = new CertificateRequest(subject, key, HashAlgorithmName.SHA256);
                req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                return req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)).RawData;
            }
        }

        static XDocument List(string territory, XElement[] pointers, params XElement[] providers)
        {
            var info = new XElement(tsl + "SchemeInformation",
                new XElement(tsl + "TSLVersionIdentifier", 5),
                new XElement(tsl + "SchemeTerritory", territory));
            if (pointers != null)
                info.Add(new XElement(tsl + "PointersToOtherTSL", pointers));
            var root = new XElement(tsl + "TrustServiceStatusList",
                new XAttribute(XNamespace.Xmlns + "tsl", tsl), new XAttribute(XNamespace.Xmlns + "ns3", ns3), info);
            if (providers.Length > 0)
                root.Add(new XElement(tsl + "TrustServiceProviderList", providers));
            return new XDocument(root);
        }

        static XElement Pointer(string territory, Uri location, string mime)
        {
            return new XElement(tsl + "OtherTSLPointer",
                new XElement(tsl + "TSLLocation", location.ToString()),
                new XElement(tsl + "AdditionalInformation",
                    new XElement(tsl + "OtherInformation", new XElement(tsl + "TSLType", "http://uri.etsi.org/TrstSvc/TrustedList/TSLType/EUgeneric")),
                    new XElement(tsl + "OtherInformation", new XElement(tsl + "SchemeTerritory", territory)),
                    new XElement(tsl + "OtherInformation", new XElement(ns3 + "MimeType", mime))));
        }

        static XElement Names(string element, string country, string name)
        {
            return new XElement(tsl + element,
                new XElement(tsl + "Name", new XAttribute(xml + "lang", "en"), name + " (en)"),
                new XElement(tsl + "Name", new XAttribute(xml + "lang", country.ToLowerInvariant()), name));
        }

        static XElement Provider(string country, string name, params XElement[] services)
        {
            return new XElement(tsl + "TrustServiceProvider",
                new XElement(tsl + "TSPInformation", Names("TSPName", country, name), Names("TSPTradeName", country, name)),
                new XElement(tsl + "TSPServices", services));
        }

        static XElement Service(string country, string type, string name, string status, byte[] cert)
        {
            return new XElement(tsl + "TSPService",
                new XElement(tsl + "ServiceInformation",
                    new XElement(tsl + "ServiceTypeIdentifier", type),
                    Names("ServiceName", country, name),
                    new XElement(tsl + "ServiceDigitalIdentity",
                        new XElement(tsl + "DigitalId", new XElement(tsl + "X509SubjectName", new X509Certificate2(cert).Subject)),
                        new XElement(tsl + "DigitalId", new XElement(tsl + "X509Certificate", Convert.ToBase64String(cert)))),
                    new XElement(tsl + "ServiceStatus", status),
                    new XElement(tsl + "StatusStartingTime", "2016-06-30T22:00:00Z"),
                    new XElement(tsl + "ServiceSupplyPoints", new XElement(tsl + "ServiceSupplyPoint", "http://127.0.0.1/" + name.Replace(' ', '-')))),
                new XElement(tsl + "ServiceHistory"));
        }
    }
}
