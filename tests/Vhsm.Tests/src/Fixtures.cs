using System;
using System.IO;
using quavirio.vhsm;
using quavirio.vhsm.Setup;

namespace Vhsm.Tests
{
    /// <summary>
    /// Runs a key ceremony (root, intermediate, EC leaf) once on a vhsm and keeps it open.
    /// Ceremony writes &lt;Id&gt;.der/.pem to the working directory, which is the fixture's folder.
    /// </summary>
    public abstract class CeremonyFixture
    {
        public string Dir { get; }
        public string VhsmJson { get; }
        public string Prefix { get; }
        public IVhsm Vhsm { get; }

        protected CeremonyFixture(string prefix, Func<string, string> config)
        {
            Prefix = prefix;
            Dir = Env.TempDir();
            VhsmJson = config(Dir);
            Directory.SetCurrentDirectory(Dir);
            new Ceremony(CeremonyDef.Write(Dir, VhsmJson, prefix, "ECDSA", 384)).build();
            Vhsm = IVhsm.GetInstance(VhsmJson);
        }

        public string Root => Prefix + "-root";
        public string Inter => Prefix + "-inter";
        public string Leaf => Prefix + "-leaf";
    }

    public class FolderFixture : CeremonyFixture
    {
        public FolderFixture() : base("p12", Env.FolderConfig) { }
    }

    public class SoftHsmFixture : CeremonyFixture
    {
        public SoftHsmFixture() : base("hsm", dir => Env.SoftHsmConfig(dir, "SOFTHSM2")) { }
    }
}
