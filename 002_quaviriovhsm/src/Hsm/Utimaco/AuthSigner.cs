using Net.Pkcs11Interop.CP5.HighLevelAPI;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace quavirio.vhsm.Hsm.Utimaco
{
    /// <summary>
    /// Podpis RSA-PSS (SHA-256) żądań tokena CP5 kluczem uwierzytelnienia (Authkey).
    /// </summary>
    internal class AuthSigner : IAuthSigner
    {
        private const string ALGORITHM = "SHA256WITHRSAANDMGF1";
        private readonly AsymmetricCipherKeyPair _keyPair;

        public AuthSigner(AsymmetricCipherKeyPair keyPair)
        {
            _keyPair = keyPair;
        }

        public RsaKeyParameters PublicKey => (RsaKeyParameters)_keyPair.Public;

        public byte[] Sign(byte[] hash)
        {
            ISigner signer = SignerUtilities.GetSigner(ALGORITHM);
            signer.Init(true, _keyPair.Private);
            signer.BlockUpdate(hash, 0, hash.Length);
            return signer.GenerateSignature();
        }

        public bool Verify(byte[] signature, byte[] original)
        {
            ISigner signer = SignerUtilities.GetSigner(ALGORITHM);
            signer.Init(false, _keyPair.Public);
            signer.BlockUpdate(original, 0, original.Length);
            return signer.VerifySignature(signature);
        }
    }
}
