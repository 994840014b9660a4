using System.Collections.Generic;
using System.Linq;
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using quavirio.websig.SB;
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

        // J14: the DC-auth request reaches the signing library, which refuses it without a licence key.
        [Fact]
        public void HashRequestStopsAtTheLicenceCheck()
        {
            var diger = new HashDiger("key-id", "key-secret").AddStore(_chain);

            Assert.Throws<LicenseException>(() => diger.Request("żądanie"));
            Assert.Null(diger.Hash);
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
