using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using obderex.dss;
using obderex.dss.eidas;
using Xunit;

namespace Schema.Tests
{
    public class TrustedListTests
    {
        static string[] Hex(IEnumerable<byte[]> certs) => certs.Select(Convert.ToHexString).OrderBy(s => s).ToArray();

        // The list of trusted lists that DSS_LOTL_URL names, and the national lists it points at.
        [Fact]
        public async Task ListOfTrustedListsAndNationalListParse()
        {
            var publisher = LocalLists.Publisher;
            LOTList lotl = await LOTList.GetInstance();

            Assert.Equal("EU", lotl.Country);
            var uris = lotl.GetTSListsUri();
            Assert.Equal(new[] { "DE", "PL" }, uris.Keys.OrderBy(k => k));   // the PDF pointer of PL is left out
            Assert.Equal(LocalLists.TlPl.ToString(), uris["PL"]);

            TSList pl = await lotl.GetTSList("pl");
            Assert.Equal("PL", pl.Country);
            var providers = pl.GetTSProviders().ToList();
            Assert.Equal(new[] { "Narodowe Centrum Certyfikacji", "Test Centrum" }, providers.Select(p => p.Information.Name));
            TSPService qca = providers[1].Services.First();
            Assert.Equal(("Test QCA", "http://127.0.0.1/Test-QCA"), (qca.ServiceName, qca.ServiceSupplay));
            Assert.Equal(LocalLists.InterPl, qca.X509Cert);

            // the LOTL's own providers are those of the national lists it points at
            var all = lotl.GetTSProviders().ToList();
            Assert.Equal(new[] { "DE", "PL", "PL" }, all.Select(p => p.Country).OrderBy(c => c));
        }

        // As 003's CertificateVerification asks: the qualified CA certificates of a country.
        [Fact]
        public async Task CountryQcCaCertificatesAreTheNationalListOnes()
        {
            var publisher = LocalLists.Publisher;
            DssCertificate dss = new DssCertificate(null);

            Assert.Equal(LocalLists.TlPl.ToString(), await dss.GetCountryTslUri("PL"));
            IEnumerable<byte[]> trusted = await dss.GetCountryQcCaCertificates("PL", DssCertificate.CertificatesRange.All);
            Assert.Equal(Hex(new[] { LocalLists.RootPl, LocalLists.InterPl, LocalLists.OldPl }), Hex(trusted));
        }

        // The ranges: roots, intermediates, and (013's seal info) the granted ones of the whole EU.
        [Fact]
        public async Task RangesPickTheirServices()
        {
            var publisher = LocalLists.Publisher;
            DssCertificate dss = new DssCertificate(null);

            Assert.Equal(Hex(new[] { LocalLists.RootPl }),
                Hex(await dss.GetCountryQcCaCertificates("PL", DssCertificate.CertificatesRange.ROOT)));
            Assert.Equal(Hex(new[] { LocalLists.InterPl, LocalLists.OldPl }),
                Hex(await dss.GetCountryQcCaCertificates("PL", DssCertificate.CertificatesRange.INTERMIDIATE)));

            var valid = await dss.GetCountryQcCaCertificatesX509("EU", DssCertificate.CertificatesRange.Valid);
            Assert.Equal(Hex(new[] { LocalLists.RootPl, LocalLists.InterPl, LocalLists.CaDe }), Hex(valid.Select(c => c.GetEncoded())));
        }

        // A list address that answers nothing: the list of lists fails with the download error, a national
        // list is skipped, and a country the list of lists does not name gives the code's own error.
        [Fact]
        public async Task ListAddressThatAnswersNothing()
        {
            var publisher = LocalLists.Publisher;

            await Assert.ThrowsAsync<HttpRequestException>(() => new DssCertificate(LocalLists.DeadAddress.ToString()).GetCountryTslUri("PL"));
            Assert.Empty(await new DssCertificate(LocalLists.LotlDead.ToString()).GetCountryQcCaCertificates("PL"));
            var e = await Assert.ThrowsAsync<ApplicationException>(() => new DssCertificate(null).GetCountryQcCaCertificates("FR"));
            Assert.Equal("Nie może być null", e.Message);
        }
    }
}
