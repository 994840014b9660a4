using System;
using System.Collections.Generic;
using System.IO;
using Backend.Tests;
using TrustedListPublisher;
using Xunit;

namespace Seal.Tests
{
    /// <summary>
    /// The program with its shipped configuration (the seal role, the seals file and its PKCS#12 folder
    /// token), DSS_LOTL_URL pointing at the trusted-list publisher stand-in that serves the shipped lists
    /// (stubs/TrustedListPublisher/lists) on a free port, and the console (the program's log) kept.
    /// </summary>
    public class SealFixture : ProgramFixture
    {
        private static Publisher publisher;

        public SealFixture() : base(Prepare(), keepConsole: true)
        {
        }

        private static IDictionary<string, string> Prepare()
        {
            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Backend.sln")))
                root = Path.GetDirectoryName(root);
            string folder = Path.Combine(Path.GetTempPath(), "seal-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            publisher = new Publisher(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(root, "stubs", "TrustedListPublisher", "lists")))
                File.WriteAllText(Path.Combine(folder, Path.GetFileName(file)),
                    File.ReadAllText(file).Replace("http://127.0.0.1:5091/", publisher.BaseAddress.ToString()));

            return new Dictionary<string, string> { ["DSS_LOTL_URL"] = publisher.Address("lotl.xml").ToString() };
        }

        public override void Dispose()
        {
            base.Dispose();
            publisher.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class SealCollection : ICollectionFixture<SealFixture>
    {
        public const string Name = "Seal";
    }
}
