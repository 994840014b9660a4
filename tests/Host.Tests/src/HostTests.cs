using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using Xunit;

namespace Host.Tests
{
    [Collection(HostCollection.Name)]
    public class HostTests
    {
        private readonly HostFixture fixture;

        public HostTests(HostFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SwaggerDocumentListsTestRolesRoutesWithTheirProperties()
        {
            var response = fixture.Client.GetAsync("/swagger.json").Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var doc = JsonDocument.Parse(response.Content.ReadAsStringAsync().Result).RootElement;

            Assert.Equal("2.0", doc.GetProperty("swagger").GetString());
            var paths = doc.GetProperty("paths");
            var command = paths.GetProperty("/test-command").GetProperty("post");
            Assert.Equal("TestCommand", command.GetProperty("summary").GetString());
            Assert.Equal("TestCommand Summary", command.GetProperty("description").GetString());
            Assert.Equal("Test GROUP", command.GetProperty("tags")[0].GetString());
            Assert.Equal("test", paths.GetProperty("/test-command2").GetProperty("post").GetProperty("tags")[0].GetString());
            // TestQuery has neither tags nor a group: a definition, but no path.
            Assert.False(paths.TryGetProperty("/test-query", out _));

            var atr1 = doc.GetProperty("definitions").GetProperty("UpdateTestEntityToDatabaseCommand")
                .GetProperty("properties").GetProperty("atr1");
            Assert.Equal("string", atr1.GetProperty("type").GetString());
            Assert.StartsWith("Nazwa Prop1", atr1.GetProperty("description").GetString());

            // Model types that refer to each other, and a type reached only through a response.
            var definitions = doc.GetProperty("definitions");
            foreach (var type in new[] { "TreeCommand", "TreeNode", "TreeLeaf", "TreeAnswer", "TreeReply" })
                Assert.True(definitions.TryGetProperty(type, out _), type);
        }

        [Fact]
        public void SwaggerPageAndChangelogAreServedAndNearMissesGoOn()
        {
            foreach (var path in new[] { "/swagger", "/swagger/" })
            {
                var page = fixture.Client.GetStringAsync(path).Result;
                Assert.Contains("/swagger.json", page);
            }
            Assert.Contains("Wykaz zmian API", fixture.Client.GetStringAsync("/changelog").Result);

            // Paths that only look like the changelog or a UI file reach the next middleware.
            Assert.Equal(HttpStatusCode.NotFound, fixture.Client.GetAsync("/changelog.txt").Result.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, fixture.Client.GetAsync("/swagger/missing.js").Result.StatusCode);
        }

        [Fact]
        public void CommandProducesSpanOnTheConsoleExporter()
        {
            var response = fixture.Client.PostAsync("/test-query",
                new StringContent("{}", Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);

            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!fixture.Console.Contains("Activity.DisplayName:        POST /test-query") && DateTime.UtcNow < deadline)
                Thread.Sleep(100);
            Assert.Contains("Activity.DisplayName:        POST /test-query", fixture.Console);
            Assert.Contains("http.response.status_code: 200", fixture.Console);
        }

        [Fact]
        public void ConfigurationArchiveIsFetchedAndUnpackedAtStart()
        {
            // The setup module posts the environment and the arguments, then unpacks the archive into
            // the working folder and deletes it; the tracing options it held are read by TracingModule
            // (CommandProducesSpanOnTheConsoleExporter).
            var sent = JsonDocument.Parse(fixture.Server.LastRequest).RootElement;
            Assert.Equal(fixture.Server.BaseAddress.ToString(), sent.GetProperty("ENV_PROCESS_CLOUD_ADMIN_URL").GetString());
            Assert.True(File.Exists(Path.Combine(Directory.GetCurrentDirectory(), HostFixture.TracingOptionsFile)));
            Assert.False(File.Exists(Path.Combine(Directory.GetCurrentDirectory(), "iceconfig.zip")));
        }

        [Fact]
        public void CorsPreflightGetsThePolicysHeaders()
        {
            HttpResponseMessage Preflight(string origin)
            {
                var request = new HttpRequestMessage(HttpMethod.Options, "/test-query");
                request.Headers.Add("Origin", origin);
                request.Headers.Add("Access-Control-Request-Method", "POST");
                request.Headers.Add("Access-Control-Request-Headers", "content-type");
                return fixture.Client.SendAsync(request).Result;
            }

            var allowed = Preflight("http://client.test");
            Assert.Equal(HttpStatusCode.NoContent, allowed.StatusCode);
            Assert.Equal("http://client.test", allowed.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Contains("POST", allowed.Headers.GetValues("Access-Control-Allow-Methods"));
            Assert.Contains("Content-Type", allowed.Headers.GetValues("Access-Control-Allow-Headers"));

            Assert.False(Preflight("http://other.test").Headers.Contains("Access-Control-Allow-Origin"));
        }
    }
}
