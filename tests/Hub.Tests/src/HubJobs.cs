using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xunit;

namespace Hub.Tests
{
    /// <summary>
    /// The seal role's websocket jobs, through the started program and the hub stand-in: the connection
    /// made at the role's start (/seal/socket), SealsInfo and SealStamp sent by the hub.
    /// </summary>
    [Collection(HubCollection.Name)]
    public class HubJobs
    {
        private readonly HubFixture fixture;

        public HubJobs(HubFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task SocketStatusIsUpWithTheHubAddress()
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (fixture.Hub.Connections == 0 && DateTime.UtcNow < deadline)
                await Task.Delay(200);
            Assert.Equal(1, fixture.Hub.Connections);

            var response = await fixture.Client.PostAsync("/seal/socket", new StringContent("{}", Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            var status = JsonNode.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal("UP", (string)status["ConnectionStatus"]);
            Assert.Equal(fixture.Hub.HubAddress, (string)status["HubEndPoint"]);
        }

        [Fact]
        public async Task SealsInfoRepliesWithTheConfiguredSeals()
        {
            var reply = await fixture.Ask("SealsInfo", "info-1", new { Info = "INFO" });

            Assert.Equal("fn-info-1", (string)reply["Function"]);
            var commit = reply["Message"]["MessageR"];
            Assert.Equal("SUCCESS", (string)commit["Result"]);
            var seal = Assert.Single(commit["CertInfos"].AsArray());
            Assert.Equal("Test Seal", (string)seal["Cn"]);
            Assert.Equal(2, (int)seal["Serial"]);
            Assert.Contains("SEAL-1", (string)commit["InfoType"]);
            Assert.DoesNotContain("1234", (string)commit["InfoType"]);
        }

        [Fact]
        public async Task SealStampEndsAtTheSigningLicenceRefusal()
        {
            var reply = await fixture.Ask("SealStamp", "stamp-1", new
            {
                Selector = new { Subject = "CN=Test Seal,O=Back end,C=PL" },
                Document = new { Name = "doc.xml", Mime = "text/xml", BytesBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("<doc/>")) }
            });

            Assert.Equal("SealStamp", (string)reply["Command"]);
            // the commit travels as its JSON text
            var commit = JsonNode.Parse((string)reply["Message"]["MessageR"]);
            Assert.Equal("FAILURE", (string)commit["Result"]);
            Assert.Contains("no valid SecureBlackbox runtime licence", (string)commit["Comment"]);
        }

        [Fact]
        public async Task SealStampForNoConfiguredSealRepliesFailure()
        {
            var reply = await fixture.Ask("SealStamp", "stamp-2", new
            {
                Selector = new { Subject = "CN=Nobody,O=Test,C=PL" },
                Document = new { Name = "doc.xml", BytesBase64 = "PGRvYy8+" }
            });

            var commit = JsonNode.Parse((string)reply["Message"]["MessageR"]);
            Assert.Equal("FAILURE", (string)commit["Result"]);
            Assert.Null(commit["SignedDocument"]);
        }
    }
}
