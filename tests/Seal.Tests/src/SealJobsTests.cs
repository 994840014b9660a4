using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Seal.Tests
{
    /// <summary>
    /// The seal role's HTTP jobs through the started program, with the seal of the shipped configuration
    /// (CN=Test Seal on the PKCS#12 folder token SEAL-1). Signing and certificate validation end at the
    /// signing-library stand-in, which refuses every licensed operation: 003's SBLicense holds no key.
    /// </summary>
    [Collection(SealCollection.Name)]
    public class SealJobsTests
    {
        private const string Seal = "CN=Test Seal,O=Back end,C=PL";
        private readonly SealFixture program;

        public SealJobsTests(SealFixture program)
        {
            this.program = program;
        }

        private async Task<(HttpResponseMessage response, string body)> Post(string route, object command)
        {
            var response = await program.Client.PostAsJsonAsync(route, command);
            return (response, await response.Content.ReadAsStringAsync());
        }

        private static JsonElement Json(string body) => JsonDocument.Parse(body).RootElement;

        [Fact]
        public async Task InfoListsTheConfiguredSealWithItsCertificate()
        {
            var (_, body) = await Post("/seal/info", new { Info = "INFO" });
            JsonElement commit = Json(body);

            Assert.Equal("SUCCESS", commit.GetProperty("Result").GetString());
            JsonElement cert = Assert.Single(commit.GetProperty("CertInfos").EnumerateArray());
            Assert.Equal("Test Seal", cert.GetProperty("Cn").GetString());
            Assert.Equal(Seal, cert.GetProperty("Subject").GetString());
            Assert.Equal("CN=Test Seal CA,O=Back end,C=PL", cert.GetProperty("Issuer").GetString());
            Assert.Matches("^[0-9A-F]{64}$", cert.GetProperty("Hash").GetString());
            Assert.Equal(-1, cert.GetProperty("Walidacja").GetInt32());
            Assert.Equal("Nie zlecono walidacji certyfikatu", cert.GetProperty("Informacja").GetString());
            // the seals file comes back without its PIN
            Assert.Contains("SEAL-1", commit.GetProperty("InfoType").GetString());
            Assert.DoesNotContain("Pin", commit.GetProperty("InfoType").GetString());
        }

        [Fact]
        public async Task InfoVerifyReadsTheTrustedListsAndEndsAtTheValidatorLicenceRefusal()
        {
            var (_, body) = await Post("/seal/info", new { Info = "VERIFY" });
            JsonElement commit = Json(body);

            // the qualified CAs came from the local publisher (DSS_LOTL_URL), then the validator refused
            Assert.Equal("FAILURE", commit.GetProperty("Result").GetString());
            Assert.Contains("LicenseException: Certificatevalidator", commit.GetProperty("Comment").GetString());
        }

        [Theory]
        [InlineData(1, "application/pdf", "%PDF-1.4\n1 0 obj\n<< /Type /Catalog >>\nendobj\ntrailer\n<< /Root 1 0 R >>\n%%EOF\n", "Pdfsigner")]
        [InlineData(11, "text/xml", "<dokument>tresc</dokument>", "Xadessigner")]
        public async Task SignatureReachesTheSealAndEndsAtTheSignerLicenceRefusal(int format, string mime, string document, string signer)
        {
            var (_, body) = await Post("/seal/signature", new
            {
                Selector = new { Subject = Seal },
                SignatureFormat = format,
                Document = new { Name = "dokument", Mime = mime, BytesBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(document)) }
            });

            Assert.Contains($"LicenseException: {signer}: no valid SecureBlackbox runtime licence", body);
            Assert.Contains("SealSignatureHandler.InvokeAsync", body);
        }

        [Fact]
        public async Task SignatureWithASelectorMatchingNoSealFails()
        {
            var (_, body) = await Post("/seal/signature", new
            {
                Selector = new { Subject = "CN=Nobody,O=Back end,C=PL" },
                Document = new { Name = "a.txt", Mime = "text/plain", BytesBase64 = "YQ==" }
            });
            JsonElement commit = Json(body);

            Assert.Equal("FAILURE", commit.GetProperty("Result").GetString());
            Assert.Equal("SealSigner. Nie znaleziono zasobów do wykonania pieczęci", commit.GetProperty("Comment").GetString());
        }

        [Fact]
        public async Task ValidationSendsTheVerifyInfoRequestToTheSealRole()
        {
            int Refusals() => Regex.Matches(program.Console, "Błąd serwisu Info").Count;
            // the hourly job's first run, at start, ends at the same refusal: it is waited for first
            for (int i = 0; i < 100 && Refusals() == 0; i++)
                await Task.Delay(100);
            int before = Refusals();

            var (response, _) = await Post("/seal/validation", new { });

            Assert.True(response.IsSuccessStatusCode);
            for (int i = 0; i < 100 && Refusals() == before; i++)
                await Task.Delay(100);
            Assert.True(Refusals() > before, "SealInfoHandler did not run the VERIFY request of /seal/validation");
        }
    }
}
