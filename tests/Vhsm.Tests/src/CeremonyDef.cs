using System.IO;
using System.Text.Json;

namespace Vhsm.Tests
{
    /// <summary>
    /// A key ceremony definition: a root CA, an intermediate CA and a leaf, in that order.
    /// </summary>
    internal static class CeremonyDef
    {
        public static string Write(string dir, string vhsmJson, string prefix, string leafKeyType, int leafKeySize)
        {
            object Cert(string id, string origin, string subject, string serial, bool ca, string type, int size) => new
            {
                Id = id,
                Origin = origin,
                Pin = Env.PIN,
                Subject = subject,
                SerialNumber = serial,
                ValidationPeriod = 365,
                Key = new { Type = type, Size = size },
                Extensions = new
                {
                    IsCa = ca,
                    KeyUsage = ca ? "keyCertSign|cRLSign" : "digitalSignature|nonRepudiation",
                    ExtendedKeyUsage = ca ? "ocspSigning" : "clientAuth",
                    CrlDistributionPoint = "http://127.0.0.1/" + prefix + ".crl"
                }
            };
            var def = new
            {
                Hsm = new { Id = "test", Path = vhsmJson },
                Certificates = new[]
                {
                    Cert(prefix + "-root", prefix + "-root", "CN=" + prefix + " Root,O=Test,C=PL", "1", true, "RSA", 2048),
                    Cert(prefix + "-inter", prefix + "-root", "CN=" + prefix + " Inter,O=Test,C=PL", "2", true, "RSA", 2048),
                    Cert(prefix + "-leaf", prefix + "-inter", "CN=" + prefix + " Leaf,O=Test,C=PL", "3", false, leafKeyType, leafKeySize),
                }
            };
            string path = Path.Combine(dir, "pki.json");
            File.WriteAllText(path, JsonSerializer.Serialize(def));
            return path;
        }
    }
}
