using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using Xunit;

namespace Vhsm.Tests
{
    /// <summary>
    /// The PKCS11 and UTIMACO types over SoftHSM2 (the token made by .ci/softhsm2.sh).
    /// </summary>
    public class Pkcs11Backends
    {
        private static readonly byte[] DATA = Encoding.UTF8.GetBytes("dane do podpisu");

        [Fact]
        public void Pkcs11TypeSignsWithATokenKey()
        {
            IVhsm vhsm = IVhsm.GetInstance(Env.SoftHsmConfig(Env.TempDir(), "PKCS11", "VHSM_PKCS11_LIB"));
            IToken token = vhsm.GetToken(Env.Var("VHSM_SOFTHSM_LABEL"), Env.Var("VHSM_SOFTHSM_PIN"));
            AsymmetricKeyParameter pub = token.GenKeyPair(KeyType.EC, KeyLen.EC_384, "native");

            byte[] sig = token.Signature(DATA, pub, HashAlgorithmName.SHA384);

            Assert.True(Env.Verifies(pub, DATA, sig, "SHA384WITHECDSA"));
            Assert.True(token.HasPrivKey(pub));
            Assert.Equal(KeyType.EC, token.GetKeyType());
        }

        /// <summary>
        /// Standard PKCS#11 calls of the Utimaco backend run on SoftHSM2; the CP5 key initialization after key
        /// generation needs the vendor function CP5_KeyAuthorizationInit, which SoftHSM2 does not have.
        /// </summary>
        [Fact]
        public void UtimacoTypeRunsStandardCallsAndStopsAtTheCp5VendorFunction()
        {
            string dir = Env.TempDir();
            string authkey = Path.Combine(dir, "auth.pem");
            RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            using (StreamWriter w = File.CreateText(authkey))
            {
                new PemWriter(w).WriteObject(gen.GenerateKeyPair());
            }
            IVhsm vhsm = IVhsm.GetInstance(Env.SoftHsmConfig(dir, "UTIMACO", "VHSM_UTIMACO_LIB", authkey));
            IToken token = vhsm.GetToken(Env.Var("VHSM_UTIMACO_LABEL"), Env.Var("VHSM_SOFTHSM_PIN"));

            Assert.Equal(Env.Var("VHSM_UTIMACO_LABEL"), token.GetInfo().TokenLabel);
            Assert.Equal(0, token.NumberOfPrivKeys());
            EntryPointNotFoundException e = Assert.Throws<EntryPointNotFoundException>(() => token.GenKeyPair(KeyType.RSA, KeyLen.RSA_2048));
            Assert.Contains("CP5_KeyAuthorizationInit", e.Message);
        }

        [Fact]
        public void ShellHelperRunsTheWholeCommandLine()
        {
            Assert.Equal("dwa slowa\n", ShellHelper.Execute("echo dwa slowa"));
        }
    }
}
