using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Remote.Tests
{
    /// <summary>
    /// Calls to another service over HTTP: service discovery, the caller's context as headers, and
    /// what the caller receives. HttpCommandChannel sends with the hidden method
    /// StringTable.GetString(20915), which reaches the far side as the method "S20915"; the far side
    /// (here the program itself, behind the peer) answers 405 Method Not Allowed.
    /// </summary>
    [Collection(RemoteCollection.Name)]
    public class RemoteCommandTests
    {
        private const string HiddenMethod = "S20915";
        private readonly RemoteProgramFixture program;

        public RemoteCommandTests(RemoteProgramFixture program)
        {
            this.program = program;
        }

        internal static async Task<HttpResponseMessage> Post(RemoteProgramFixture program, string route, object body, params (string Name, string Value)[] headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, route)
            {
                Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")
            };
            foreach (var (name, value) in headers)
                request.Headers.Add(name, value);
            return await program.Client.SendAsync(request);
        }

        internal static async Task<JsonElement> Problem(HttpResponseMessage response)
        {
            Assert.Equal(500, (int)response.StatusCode);
            Assert.Equal("application/service-problem+json", response.Content.Headers.ContentType?.MediaType);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        [Fact]
        public async Task ContextHeadersOfTheRequestAreTheHandlersContext()
        {
            var transactionId = "ctx-" + Guid.NewGuid();

            // The coordinator's handler looks the transaction up by the TID of its context.
            var response = await Post(program, "/transactions/transaction/commit", new { }, ("TID", transactionId));

            var problem = await Problem(response);
            Assert.Equal($"Transaction '{transactionId}' not exists", problem.GetProperty("Title").GetString());
        }

        [Fact]
        public async Task OutgoingCommandReachesTheDiscoveredAddressAndTheCallerGetsTheConvertedError()
        {
            var commandId = Guid.NewGuid().ToString();

            // TestRole's handler begins a transaction: BeginTransactionCommand goes through the
            // gateway's HTTP channel to the address discovery gives for the coordinator S31826.
            var response = await Post(program, "/test-command3", new { Id = Guid.NewGuid().ToString() },
                ("CID", commandId), ("PID", "podmiot-1"), ("UID", "user-1"));

            var sent = await program.Peer.WaitFor(r => r.Header("CID") == commandId);
            Assert.Equal(HiddenMethod, sent.Method);
            Assert.Equal("/transactions/transaction/begin", sent.Path);
            Assert.Equal("application/json", sent.ContentType?.Split(';')[0]);
            Assert.Equal(JsonValueKind.Object, JsonDocument.Parse(sent.Body).RootElement.ValueKind);
            // The caller's context travels as headers under the keys the receiver reads.
            Assert.Equal("podmiot-1", sent.Header("PID"));
            Assert.Equal("user-1", sent.Header("UID"));
            Assert.True(Guid.TryParse(sent.Header("TID"), out _));
            Assert.StartsWith("S31849", sent.Header("TRQ"));
            Assert.True(DateTime.TryParseExact(sent.Header("TRD"), "yyyyMMdd_HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out _));

            // The far side answers 405 with no body: the converter accepts only a service problem,
            // so the channel throws CommandGatewayException, which reaches the caller serialized.
            var details = (await Problem(response)).GetProperty("ExceptionDetails");
            Assert.Equal("BELLAREN.Infrastructure.CommandGateway.CommandGatewayException", details.GetProperty("Type").GetString());
            Assert.Contains("NotSupportedException", details.GetProperty("Raw").GetString());
            Assert.False(string.IsNullOrEmpty(details.GetProperty("Exception").GetString()));
        }

        [Fact]
        public async Task CommandMappedToHttpInCommandsChannelsGoesToItsServicesAddress()
        {
            // config/commands-channels.json maps TestQuery2, whose handler is local, to Http: the
            // send in TestQueryHandler goes to BellarenTestRole's discovered address.
            var response = await Post(program, "/test-query", new { });

            var sent = await program.Peer.WaitFor(r => r.Path == "/test-query2");
            Assert.Equal(HiddenMethod, sent.Method);
            Assert.Equal("BellarenTestRole.TestQuery2", sent.Header("x-bellaren-cmd-on"));
            var details = (await Problem(response)).GetProperty("ExceptionDetails");
            Assert.Equal("BELLAREN.Infrastructure.CommandGateway.CommandGatewayException", details.GetProperty("Type").GetString());
        }
    }
}
