using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests;
using Xunit;

namespace Hub.Tests
{
    /// <summary>
    /// The hub stand-in on a free port, and the program with its shipped configuration (the seal role,
    /// the seals file and its PKCS#12 folder token) started with WEBSOCKET_HUB pointing at the hub.
    /// </summary>
    public class HubFixture : ProgramFixture
    {
        private static WebSocketHub.Hub started;

        public HubFixture() : base(Prepare())
        {
            Hub = started;
        }

        public WebSocketHub.Hub Hub { get; }

        private static Dictionary<string, string> Prepare()
        {
            started = new WebSocketHub.Hub();
            return new Dictionary<string, string> { ["WEBSOCKET_HUB"] = started.HubAddress };
        }

        /// <summary> Sends a hub message and waits for the reply with the same message id. </summary>
        public async Task<JsonNode> Ask(string command, string id, object payload)
        {
            string envelope = JsonSerializer.Serialize(new
            {
                Command = command,
                Function = "fn-" + id,
                Message = new { Id = id, Time = DateTime.UtcNow, MessageR = payload }
            });
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (await Hub.Send(envelope) == 0)
            {
                Assert.True(DateTime.UtcNow < deadline, "the program did not connect to the hub");
                await Task.Delay(200);
            }
            while (DateTime.UtcNow < deadline)
            {
                var reply = Hub.Replies.Select(r => JsonNode.Parse(r))
                    .FirstOrDefault(r => (string)r["Message"]?["Id"] == id);
                if (reply != null)
                    return reply;
                await Task.Delay(200);
            }
            throw new TimeoutException("no reply from the program to " + command + " " + id);
        }

        public override void Dispose()
        {
            base.Dispose();
            Hub.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class HubCollection : ICollectionFixture<HubFixture>
    {
        public const string Name = "Hub";
    }
}
