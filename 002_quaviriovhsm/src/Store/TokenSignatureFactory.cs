using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace quavirio.vhsm.Store
{
    /// <summary>
    /// BouncyCastle signature factory whose calculator sends the signing to the token instead of
    /// using a key in memory.
    /// </summary>
    internal class TokenSignatureFactory : ISignatureFactory
    {
        private AlgorithmIdentifier _algorithmID;
        private IToken _token11;
        private X509Certificate _cert;

        public static TokenSignatureFactory GetInstance(AlgorithmIdentifier algorithmID, IToken token11,
            X509Certificate cert)
        {
            return new TokenSignatureFactory(algorithmID, token11, cert);
        }

        /// <summary>
        /// The algorithm follows the token's public key: ECDSA with SHA-256 for EC keys, otherwise
        /// RSA (PKCS#1 or PSS, as IToken.RSA_SIGNATURE_PADDING) with SHA-256.
        /// </summary>
        public static TokenSignatureFactory GetInstance(IToken token11, X509Certificate cert)
        {
            AsymmetricKeyParameter pK = token11.GetPublicKey(null);
            return GetInstance(quavirio.vhsm.Util.AlgorithmUtil.SignatureAlgorithmIdentifier(pK, HashAlgorithmName.SHA256), token11, cert);
        }

        private TokenSignatureFactory(AlgorithmIdentifier algId, IToken token11, X509Certificate cert)
        {
            _algorithmID = algId;
            _token11 = token11;
            _cert = cert;
        }

        public object AlgorithmDetails
        {
            get { return _algorithmID; }
        }

        public IStreamCalculator CreateCalculator()
        {
            return new DefaultSignatureCalculator(new TokenSigner(_algorithmID, _token11, _cert));
        }
    }

    /// <summary>
    /// Collects all input in memory and signs it on the token only when the signature is
    /// requested.
    /// </summary>
    internal class TokenSigner : ISigner
    {
        private DerObjectIdentifier _oid;
        private IToken _token11;
        private X509Certificate _cert;
        private byte[] _buffer = new byte[0];

        public TokenSigner(AlgorithmIdentifier algId, IToken token, X509Certificate cert)
        {
            _oid = algId.Algorithm;
            _token11 = token;
            _cert = cert;
        }

        public string AlgorithmName => DigestUtilities.GetAlgorithmName(_oid);

        /// <summary>
        /// Grows the buffer by copying on every call, so cost rises with the square of the data fed
        /// in.
        /// </summary>
        public void BlockUpdate(byte[] input, int inOff, int length)
        {
            byte[] temp = new byte[_buffer.Length + length];
            System.Array.Copy(_buffer, 0, temp, 0, _buffer.Length);
            System.Array.Copy(input, inOff, temp, _buffer.Length, length);
            _buffer = temp;
        }

        public byte[] GenerateSignature()
        {
            // The token hashes the data itself and signs it; the hash is fixed to SHA-256
            // whatever the OID says. Without a signing certificate the token's own key is used.
            return _token11.Signature(_buffer, _cert?.GetPublicKey() ?? _token11.GetPublicKey(), HashAlgorithmName.SHA256);
        }

        /// <summary>
        /// Init does nothing; the key comes from the token and the certificate given to the
        /// constructor.
        /// </summary>
        public void Init(bool forSigning, ICipherParameters parameters)
        {
        }

        public void Reset()
        {
            _buffer = new byte[0];
        }

        public void Update(byte input)
        {
            BlockUpdate(new[] { input }, 0, 1);
        }

        public bool VerifySignature(byte[] signature)
        {
            return _token11.Verification(_buffer, signature, _cert?.GetPublicKey() ?? _token11.GetPublicKey(), HashAlgorithmName.SHA256);
        }
    }
}
