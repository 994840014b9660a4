using System.Collections.Generic;
using System.Linq;
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using pa.common;
using quavirio.common;
using quavirio.vhsm.Util;
using quavirio.websig.SB;
using quavirio.websig.SB.Xades;
using quavirio.websig.Utils;
using Xunit;

namespace Library.Tests
{
    public class SigningLibraryTests : IClassFixture<SealToken>
    {
        private readonly IList<X509Certificate> _chain;

        public SigningLibraryTests(SealToken seal)
        {
            _chain = seal.Token.GetChain(seal.Token.GetCertificate());
        }

        // The DC-auth request reaches the signing library, which refuses it without a licence key.
        [Fact]
        public void HashRequestStopsAtTheLicenceCheck()
        {
            var diger = new HashDiger("key-id", "key-secret").AddStore(_chain);

            Assert.Throws<LicenseException>(() => diger.Request("żądanie"));
            Assert.Null(diger.Hash);
        }

        // PASigner.Sign(document, pem, hash) builds the parameters of the document's kind with the hash asked for.
        [Fact]
        public void SignatureParametersCarryTheHashAlgorithm()
        {
            var signer = new ParametersOnly();

            signer.Sign(new RemoteDocument { Name = "a.xml", Mime = "text/xml", BytesBase64 = "PGEvPg==" }, Pem.ToPem(_chain[0]), "SHA384");

            Assert.IsType<XadesDetachedParameters>(signer.Parameters);
            Assert.Equal("SHA384", signer.Parameters.HashAlgorithm);

            // A document given by its address carries no content.
            signer.Sign(new RemoteDocument { Name = "b.xml", Mime = "text/xml", Url = "http://127.0.0.1/b.xml" }, Pem.ToPem(_chain[0]));
            Assert.IsType<XadesDetachedParameters>(signer.Parameters);
        }

        private class ParametersOnly : PASigner
        {
            public AdesSignatureParameters Parameters;

            public ParametersOnly() : base((data, alg) => data) { }

            public override RemoteDocument Sign(RemoteDocument document, byte[] signingCertPem, AdesSignatureParameters parameters, UserDescription personalData = null)
            {
                Parameters = parameters;
                return document;
            }
        }

        // StoreHelper: a PKCS#12 with the chain and a fresh RSA key of the certificate's size.
        [Fact]
        public void StoreHoldsTheChainWithAFreshKeyOfTheCertificateSize()
        {
            Pkcs12Store store = StoreHelper.CreateP12Store(_chain);

            string alias = store.Aliases.Cast<string>().Single();
            Assert.Equal(_chain, store.GetCertificateChain(alias).Select(e => e.Certificate));
            var key = (RsaPrivateCrtKeyParameters)store.GetKey(alias).Key;
            var certKey = (RsaKeyParameters)_chain[0].GetPublicKey();
            Assert.Equal(certKey.Modulus.BitLength, key.Modulus.BitLength);
            Assert.NotEqual(certKey.Modulus, key.Modulus);
        }
    }
}
