using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests;
using quavirio.vhsm.Setup;
using WebSocketHub;
using Xunit;

namespace Hub.Tests
{
    /// <summary>
    /// The hub stand-in on a free port, one seal (a PKCS#12-folder token made by 002's key ceremony,
    /// label SEAL-1, self-signed "CN=Hub Test Seal"), and the program started with WEBSOCKET_HUB and
    /// the "seals" setting pointing at them.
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
            string dir = Path.Combine(Path.GetTempPath(), "hub-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string conf = Write(dir, "p12folder.conf", "directories.tokendir=" + Path.Combine(dir, "tokens") + "\n");
            string vhsm = Write(dir, "vhsm.json", new { Type = "PKCS12FOLDER", Config = conf });
            string pki = Write(dir, "pki.json", new
            {
                Hsm = new { Id = "seal", Path = vhsm },
                Certificates = new[]
                {
                    new
                    {
                        Id = "SEAL-1", Origin = "SEAL-1", Pin = "1234", Subject = "CN=Hub Test Seal,O=Test,C=PL",
                        SerialNumber = "1", ValidationPeriod = 365, Key = new { Type = "RSA", Size = 2048 },
                        Extensions = new { IsCa = false, KeyUsage = "digitalSignature|nonRepudiation", ExtendedKeyUsage = "clientAuth", CrlDistributionPoint = "http://127.0.0.1/seal.crl" }
                    }
                }
            });
            // the ceremony writes its certificates to the working directory
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try { new Ceremony(pki).build(); }
            finally { Directory.SetCurrentDirectory(cwd); }
            string seals = Write(dir, "seals.json", new[] { new { OS = "linux", Label = "SEAL-1", Pin = "1234", Cryptoki = vhsm } });
            return new Dictionary<string, string>
            {
                ["WEBSOCKET_HUB"] = started.HubAddress,
                ["BELLAREN_cloudSettings__seals"] = seals
            };
        }

        private static string Write(string dir, string name, object content)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content as string ?? JsonSerializer.Serialize(content));
            return path;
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
