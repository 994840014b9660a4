using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;
using quavirio.common;
using quavirio.vhsm;
using quavirio.vhsm.Setup;
using quavirio.websig.WebSig;
using quavirio.websig.WebSig.DTO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Library.Tests
{
    /// <summary>
    /// A PKCS#12 folder vHSM in a fresh folder, which becomes the working directory, with the example's key
    /// ceremony run on it (tokens example-root and example-seal, PIN 1234).
    /// </summary>
    public class SealToken
    {
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "library-tests-" + Guid.NewGuid().ToString("N"));
        public IToken Token { get; }

        public SealToken()
        {
            Directory.CreateDirectory(Dir);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "hsm")))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            Directory.SetCurrentDirectory(Dir);
            new Ceremony("./pki.json").build();
            Token = IVhsm.GetInstance("./vhsm.json").GetToken("example-seal", "1234");
        }
    }

    public class WebSigTests : IClassFixture<SealToken>
    {
        private static readonly WebSigService.Service Service = new WebSigService.Service();
        private static readonly byte[] DATA = Encoding.UTF8.GetBytes("Umowa do podpisu");
        private readonly SealToken _seal;

        public WebSigTests(SealToken seal)
        {
            _seal = seal;
        }

        // Prepare on the service, sign locally with the token, assemble on the service; the file is kept
        // in the working directory.
        [Fact]
        public async Task TwoStepSigningWithATokenGivesASignatureThatVerifies()
        {
            Directory.SetCurrentDirectory(_seal.Dir);
            X509Certificate cert = _seal.Token.GetCertificate();
            var document = new RemoteDocument { Name = "umowa.txt", Mime = "text/plain", BytesBase64 = Convert.ToBase64String(DATA) };
            var client = new WebSigClient(Service.BaseAddress.ToString(), _seal.Token);

            ToBeSignProfile prepared = await client.CallPrepareForSign("prepare", document,
                new SignatureProfile { Format = "CAdES", Packaging = "ENVELOPING", DigestAlg = "SHA384", SignCert = cert.GetEncoded() });
            RawSignature signature = client.LocalSignature(prepared);
            RemoteFileWithStatus file = await client.CallAssembleDocumentWithSignature("assemble", document, prepared.ProfileToBeSigned, signature);

            Assert.Equal(("SUCCESS", "RSA_SHA384", "umowa.txt.p7s"), (file.Status, signature.Algorithm, file.Name));
            var cms = new CmsSignedData(file.Bytes);
            SignerInformation signer = cms.GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();
            Assert.True(signer.Verify(cert));
            Assert.Equal(DATA, (byte[])cms.SignedContent.GetContent());
            Assert.Equal(file.Bytes, File.ReadAllBytes(Path.Combine(_seal.Dir, file.Name)));
        }
    }
}
