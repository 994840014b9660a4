using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using quavirio.vhsm;
using quavirio.vhsm.Browse;
using quavirio.vhsm.Setup;
using quavirio.vhsm.Util;
using Xunit;

namespace Vhsm.Tests
{
    /// <summary>
    /// The vHSM jobs through IVhsm/IToken/Ceremony/SignFactory, run on each backend.
    /// </summary>
    public abstract class VhsmJobs<TFixture> where TFixture : CeremonyFixture
    {
        protected readonly TFixture F;
        private static readonly byte[] DATA = Encoding.UTF8.GetBytes("dane do podpisu");

        protected VhsmJobs(TFixture fixture)
        {
            F = fixture;
        }

        protected abstract Type WrongPinException { get; }

        protected X509Certificate Stored(string id) => new X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(F.Dir, id + ".der")));

        [Fact]
        public void CeremonyIssuesChainWhoseSignaturesVerify()
        {
            IToken leaf = F.Vhsm.GetToken(F.Leaf, Env.PIN);
            X509Certificate cert = leaf.GetCertificate();
            IList<X509Certificate> chain = leaf.GetChain(cert);

            Assert.Equal(Stored(F.Leaf), cert);
            Assert.Equal(new[] { F.Leaf, F.Inter, F.Root }.Select(Stored), chain);
            for (int i = 0; i < chain.Count; i++)
            {
                Assert.True(Certs.Verify(chain[i], chain[Math.Min(i + 1, chain.Count - 1)].GetPublicKey()));
            }
        }

        [Fact]
        public void SignatureOfTokenVerifiesWithItsCertificateKey()
        {
            IToken leaf = F.Vhsm.GetToken(F.Leaf, Env.PIN);
            AsymmetricKeyParameter pub = leaf.GetCertificate().GetPublicKey();

            byte[] sig = leaf.Signature(DATA, pub, HashAlgorithmName.SHA256);

            Assert.True(Env.Verifies(pub, DATA, sig, "SHA256WITHECDSA"));
            Assert.True(leaf.Verification(DATA, sig, pub, HashAlgorithmName.SHA256));
            Assert.False(leaf.Verification(Encoding.UTF8.GetBytes("inne dane"), sig, pub, HashAlgorithmName.SHA256));
            Assert.True(leaf.HasPrivKey(pub));
            Assert.False(leaf.HasPrivKey(Stored(F.Root).GetPublicKey()));
        }

        [Fact]
        public void WrongPinIsRefused()
        {
            IToken leaf = F.Vhsm.GetToken(F.Leaf, "0000");
            AsymmetricKeyParameter pub = F.Vhsm.GetToken(F.Leaf, Env.PIN).GetCertificate().GetPublicKey();

            Exception e = Record.Exception(() => leaf.Signature(DATA, pub, HashAlgorithmName.SHA256));

            Assert.IsAssignableFrom(WrongPinException, e);
        }

        [Fact]
        public void CertificateFoundByHashIsTheOneStored()
        {
            X509Certificate stored = Stored(F.Inter);
            byte[] hash = Env.Sha256(stored.GetEncoded());

            IList<IToken> tokens = F.Vhsm.GetTokensWith(hash);

            // the intermediate sits on its own token and on the leaf's (chain)
            Assert.Equal(new[] { F.Inter, F.Leaf }, tokens.Select(t => t.Label).OrderBy(l => l));
            Assert.Equal(stored, F.Vhsm.GetToken(F.Inter, Env.PIN).GetCertificate(hash));
            Assert.Null(F.Vhsm.GetToken(F.Root, Env.PIN).GetCertificate(hash));
        }

        [Fact]
        public void ListTokensShowsTokensWithTheirCertificates()
        {
            var listed = new ListTokens(F.Vhsm).GetTokensWithCertificates(100).Where(tc => tc.Token.Label.StartsWith(F.Prefix + "-")).ToList();

            Assert.Equal(new[] { F.Inter, F.Leaf, F.Root }, listed.Select(tc => tc.Token.Label).OrderBy(l => l));
            Assert.Equal(3, listed.Single(tc => tc.Token.Label == F.Leaf).Certificates.Count());
            Assert.Contains("CN=" + F.Prefix + " Leaf", ListTokens.PrintTokenCertificates(listed));
        }

        [Fact]
        public void TokenInformation()
        {
            IToken root = F.Vhsm.GetToken(F.Root, Env.PIN);

            ITokenInfo info = root.GetInfo();

            Assert.Equal(F.Root, info.TokenLabel);
            Assert.Equal(root.Slot, info.SlotNumber);
            Assert.True(info.IsTokenInitialized);
            Assert.Contains("CN=" + F.Prefix + " Root", root.PrintInfo());
        }

        [Fact]
        public void CreateTokenGenerateKeyAndRequestThenDelete()
        {
            string label = F.Prefix + "-new";
            IToken token = F.Vhsm.CreateToken(20, label, Env.PIN);
            AsymmetricKeyParameter pub = token.GenKeyPair(KeyType.RSA, KeyLen.RSA_2048);

            Pkcs10CertificationRequest p10 = token.GenP10CSR("CN=Nowy,C=PL", pub, HashAlgorithmName.SHA256);

            Assert.True(p10.Verify());
            Assert.Equal(pub, p10.GetPublicKey());
            F.Vhsm.DeleteToken(token);
            Assert.Null(F.Vhsm.GetToken(label, Env.PIN));
        }

        /// <summary>
        /// With the process-wide PSS padding, signatures, requests and certificates all declare and use PSS.
        /// </summary>
        [Fact]
        public void PssPaddingIsFollowedByRequestsAndCertificates()
        {
            IToken.RSA_SIGNATURE_PADDING = RSASignaturePadding.Pss;
            try
            {
                IToken root = F.Vhsm.GetToken(F.Root, Env.PIN);
                AsymmetricKeyParameter rootPub = root.GetCertificate().GetPublicKey();
                Pkcs10CertificationRequest p10 = root.GenP10CSR("CN=PSS,C=PL", rootPub, HashAlgorithmName.SHA256);
                X509Certificate issued = new SignFactory(root).Sign(new X509Name("CN=PSS,C=PL"), rootPub, CertType.User, BigInteger.ValueOf(77));
                byte[] sig = root.Signature(DATA, rootPub, HashAlgorithmName.SHA256);

                Assert.True(p10.Verify());
                Assert.Equal("1.2.840.113549.1.1.10", issued.SigAlgOid);
                Assert.True(Certs.Verify(issued, rootPub));
                Assert.True(Env.Verifies(rootPub, DATA, sig, "SHA256WITHRSAANDMGF1"));
            }
            finally
            {
                IToken.RSA_SIGNATURE_PADDING = RSASignaturePadding.Pkcs1;
            }
        }

        [Fact]
        public void SignFactoryIssuesCertificateVerifiedByCaKey()
        {
            IToken inter = F.Vhsm.GetToken(F.Inter, Env.PIN);
            X509Certificate ca = inter.GetCertificate();
            AsymmetricKeyParameter userKey = Stored(F.Leaf).GetPublicKey();

            SignFactory factory = new SignFactory(inter);
            X509Certificate cert = factory.Sign(new X509Name("CN=Uzytkownik,C=PL"), userKey, CertType.User, BigInteger.ValueOf(1001));

            Assert.True(Certs.Verify(cert, ca.GetPublicKey()));
            Assert.Equal(ca.SubjectDN, cert.IssuerDN);
            // the CA's CRL distribution point is carried over
            Assert.NotNull(cert.GetExtensionValue(X509Extensions.CrlDistributionPoints));
            // a CA signed next by the same factory gets the CA profile, not the user's key purposes
            X509Certificate sub = factory.Sign(new X509Name("CN=Podrzedny,C=PL"), userKey, CertType.CA, BigInteger.ValueOf(1002));
            Assert.Equal(new[] { KeyPurposeID.IdKPOcspSigning.Id }, sub.GetExtendedKeyUsage().Cast<string>());
        }

        [Fact]
        public void SignFactoryIssuesAndUpdatesCrl()
        {
            IToken inter = F.Vhsm.GetToken(F.Inter, Env.PIN);
            X509Certificate ca = inter.GetCertificate();
            SignFactory factory = new SignFactory(inter);

            X509Crl first = factory.InitCrl();
            X509Crl revoked = factory.UpdateCrl(first, BigInteger.ValueOf(1001), CrlReason.KeyCompromise);
            X509Crl twice = factory.UpdateCrl(revoked, BigInteger.ValueOf(1002), CrlReason.Superseded);
            X509Crl cleared = factory.ClearCrl(BigInteger.ValueOf(1001), twice);

            foreach (X509Crl crl in new[] { first, revoked, twice, cleared })
            {
                crl.Verify(ca.GetPublicKey());
                Assert.Equal(ca.SubjectDN, crl.IssuerDN);
            }
            // each new list is numbered one above the list it replaces
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { first, revoked, twice, cleared }.Select(c => CrlNumber(c).IntValue));
            Assert.Equal(CrlReason.KeyCompromise, Reason(twice.GetRevokedCertificate(BigInteger.ValueOf(1001))));
            Assert.Null(cleared.GetRevokedCertificate(BigInteger.ValueOf(1001)));
            Assert.Equal(CrlReason.Superseded, Reason(cleared.GetRevokedCertificate(BigInteger.ValueOf(1002))));
        }

        private static BigInteger CrlNumber(X509Crl crl) =>
            Org.BouncyCastle.Asn1.DerInteger.GetInstance(Org.BouncyCastle.X509.Extension.X509ExtensionUtilities.FromExtensionValue(crl.GetExtensionValue(X509Extensions.CrlNumber))).PositiveValue;

        private static int Reason(X509CrlEntry e) =>
            Org.BouncyCastle.Asn1.DerEnumerated.GetInstance(Org.BouncyCastle.X509.Extension.X509ExtensionUtilities.FromExtensionValue(e.GetExtensionValue(X509Extensions.ReasonCode))).IntValueExact;

        protected abstract string Address { get; }

        [Fact]
        public void ConfigurationDescribesTheHsm()
        {
            using var cfg = System.Text.Json.JsonDocument.Parse(F.Vhsm.Configuration());

            Assert.Equal(Address, cfg.RootElement.GetProperty("Tokeny").GetString());
        }
    }

    public class FolderJobs : VhsmJobs<FolderFixture>, IClassFixture<FolderFixture>
    {
        public FolderJobs(FolderFixture f) : base(f) { }

        protected override Type WrongPinException => typeof(CryptographicException);

        protected override string Address => Path.Combine(F.Dir, "my tokens");

        /// <summary> a configuration named without a folder is read from the working directory </summary>
        [Fact]
        public void ConfigWithoutFolderOpensFromWorkingDirectory()
        {
            Directory.SetCurrentDirectory(F.Dir);

            IVhsm vhsm = IVhsm.GetInstance("vhsm.json");

            Assert.Contains(Path.GetFileName(F.Dir), vhsm.Configuration());
            Assert.NotNull(vhsm.GetToken(F.Root, Env.PIN));
        }

        /// <summary> a store holding certificates and no key opens as a token without a key </summary>
        [Fact]
        public void StoreWithoutKeyOpensAsTokenWithoutKey()
        {
            string label = F.Prefix + "-certs";
            F.Vhsm.CreateToken(21, label, Env.PIN);
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetCertificateEntry("ca", new X509CertificateEntry(Stored(F.Root)));
            using (FileStream fs = File.Create(Path.Combine(Address, "21", label + ".p12")))
                store.Save(fs, Env.PIN.ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());

            IToken token = F.Vhsm.GetToken(label, Env.PIN);

            Assert.False(token.HasPrivKey(Stored(F.Root).GetPublicKey()));
            F.Vhsm.DeleteToken(token);
        }
    }

    public class SoftHsmJobs : VhsmJobs<SoftHsmFixture>, IClassFixture<SoftHsmFixture>
    {
        public SoftHsmJobs(SoftHsmFixture f) : base(f) { }

        protected override Type WrongPinException => typeof(Net.Pkcs11Interop.Common.Pkcs11Exception);

        protected override string Address => Env.Var("VHSM_SOFTHSM_LIB");
    }
}
