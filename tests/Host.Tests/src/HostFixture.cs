using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Backend.Tests;
using CloudAdmin;
using Xunit;

namespace Host.Tests
{
    /// <summary>
    /// Starts the program with the setup tier turned on: the setup module list (S18019.json) names
    /// CloudAdminConfigSetupModule, and CLOUD_ADMIN_URL points at the cloud admin stand-in, which
    /// serves an archive holding the tracing options (S26175.json: console exporter, ASP.NET Core
    /// spans). A CORS policy comes from the environment, and this assembly's role (HostTestRole) is
    /// loaded beside the shipped ones. The console is captured for the spans.
    /// </summary>
    public class HostFixture : ProgramFixture
    {
        public const string TracingOptionsFile = "S26175.json";
        private static readonly string Folder = AppContext.BaseDirectory;
        private static ConfigurationServer server;

        public HostFixture() : base(Prepare(), keepConsole: true)
        {
            Server = server;
        }

        public ConfigurationServer Server { get; }

        private static IDictionary<string, string> Prepare()
        {
            File.Delete(Path.Combine(Folder, TracingOptionsFile));
            File.Delete(Path.Combine(Folder, "Swagger.json"));
            File.WriteAllText(Path.Combine(Folder, "S18019.json"),
                "{ \"CloudModules\": { \"BellarenModules\": [ \"BELLAREN.AppCommon.ConfigLoader.CloudAdminConfigSetupModule, BELLAREN\" ] } }");

            var archive = Path.Combine(Path.GetTempPath(), "cloudadmin-" + Guid.NewGuid().ToString("N") + ".zip");
            using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry(TracingOptionsFile).Open()))
                writer.Write("{ \"Exporters\": { \"Enabled\": [ \"Console\" ] }, \"Sampler\": { \"Strategy\": \"Always\" }, " +
                             "\"Sources\": { \"Enabled\": [ \"AspNetCore\" ] } }");
            server = new ConfigurationServer(archive);

            return new Dictionary<string, string>
            {
                ["CLOUD_ADMIN_URL"] = server.BaseAddress.ToString(),
                ["Cors__Origins__0"] = "http://client.test",
                ["Cors__Methods__0"] = "POST",
                ["Cors__Headers__0"] = "Content-Type",
                ["BELLAREN_RuntimeServices__ApplicationServices__2__ServiceName"] = "Host.Tests",
                ["BELLAREN_RuntimeServices__ApplicationServices__2__AssemblyPath"] = "Host.Tests.dll",
            };
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Dispose();
            File.Delete(Path.Combine(Folder, "S18019.json"));
        }
    }

    [CollectionDefinition(Name)]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
        public const string Name = "Host";
    }
}
