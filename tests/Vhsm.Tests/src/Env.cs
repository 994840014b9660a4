using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vhsm.Tests
{
    /// <summary>
    /// Configurations the tests open: a PKCS#12 folder in a fresh temporary directory, and the SoftHSM2
    /// token prepared by .ci/softhsm2.sh (SOFTHSM2_CONF, VHSM_SOFTHSM_*).
    /// </summary>
    internal static class Env
    {
        public const string PIN = "1234";

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vhsm-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary> vhsm.json of a PKCS12FOLDER hsm whose tokens live in "dir/my tokens" </summary>
        public static string FolderConfig(string dir)
        {
            string conf = Path.Combine(dir, "p12folder.conf");
            File.WriteAllText(conf, "directories.tokendir = " + Path.Combine(dir, "my tokens") + "\n");
            return WriteJson(dir, new { Type = "PKCS12FOLDER", Config = conf });
        }

        public static string Var(string name)
        {
            string v = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(v))
            {
                throw new InvalidOperationException(name + " not set: run `source .ci/softhsm2.sh` first");
            }
            return v;
        }

        /// <summary> vhsm.json of the given type over the SoftHSM2 library </summary>
        public static string SoftHsmConfig(string dir, string type, string libVar = "VHSM_SOFTHSM_LIB", string authkey = null)
        {
            return WriteJson(dir, new
            {
                Type = type,
                Cryptoki = Var(libVar),
                Config = Var("SOFTHSM2_CONF"),
                Utility = Var("VHSM_SOFTHSM_UTIL"),
                Authkey = authkey
            });
        }

        private static string WriteJson(string dir, object cfg)
        {
            string path = Path.Combine(dir, "vhsm.json");
            File.WriteAllText(path, JsonSerializer.Serialize(cfg));
            return path;
        }

        public static bool Verifies(AsymmetricKeyParameter pub, byte[] data, byte[] signature, string algorithm)
        {
            ISigner v = SignerUtilities.GetSigner(algorithm);
            v.Init(false, pub);
            v.BlockUpdate(data, 0, data.Length);
            return v.VerifySignature(signature);
        }

        public static byte[] Sha256(byte[] data) => SHA256.HashData(data);
    }
}
