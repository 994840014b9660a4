/*
 * Adapts a token-held private key to BouncyCastle's ISignatureFactory so that
 * X509V3CertificateGenerator can sign with it. The factory keeps the token, the issuer public key,
 * the PIN and the hash, and derives the algorithm identifier from the key type and the hash. Each
 * CreateCalculator call wraps a new TokenSigner in a DefaultSignatureCalculator. The calculator
 * feeds the to-be-signed bytes into the signer, which buffers them and hands the whole buffer to
 * the token when GenerateSignature is called.
 */
using System.Security.Cryptography;

using quavirio.vhsm.Util;

using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;

namespace quavirio.vhsm.Setup
{
  public class TokenSignatureFactory : ISignatureFactory
  {
    private AlgorithmIdentifier _algorithmID;
    private IToken _token11;
    private HashAlgorithmName _hashAlgorithm;
    private AsymmetricKeyParameter _pubKey;
    private string _pin;

    ///<summary>Przekaż token zawierający prawidłową parę kluczy wraz 1.1 PINem i wariantem algorytmu skrótu</summary>
    public static TokenSignatureFactory GetInstance(IToken token11, AsymmetricKeyParameter pubKey, string pin, HashAlgorithmName hashAlgorithmName)
    {
      return new TokenSignatureFactory(token11, pubKey, pin, hashAlgorithmName);
    }

    private TokenSignatureFactory(IToken token11, AsymmetricKeyParameter pubKey, string pin, HashAlgorithmName hashAlgorithmName)
    {
      _token11 = token11;
      _hashAlgorithm = hashAlgorithmName;
      // The PIN is assigned to the token here and again in each TokenSigner constructor.
      _token11.Pin = pin;
      _pubKey = pubKey;
      _pin = pin;
      // The signature algorithm identifier follows the key type of the public key, the chosen
      // hash and the RSA padding.
      _algorithmID = AlgorithmUtil.SignatureAlgorithmIdentifier(pubKey, hashAlgorithmName);
    }

    /// <summary>
    /// X509V3CertificateGenerator writes this identifier into the certificate as its signature
    /// algorithm.
    /// </summary>
    public object AlgorithmDetails => _algorithmID;

    public IStreamCalculator CreateCalculator()
    {
      // Each calculator gets a fresh signer that starts with an empty buffer.
      return new DefaultSignatureCalculator(new TokenSigner(_token11, _pubKey, _pin, _hashAlgorithm));
    }
  }

  internal class TokenSigner : ISigner
  {
    public string AlgorithmName => Org.BouncyCastle.Security.DigestUtilities.GetAlgorithmName(AlgorithmUtil.CombineAlgorithmIdentifier(_pubKey, _hashAlgorithm));
    private byte[] _buffer = new byte[0];

    private HashAlgorithmName _hashAlgorithm;
    private IToken _token11;
    private AsymmetricKeyParameter _pubKey;

    public TokenSigner(IToken token, AsymmetricKeyParameter pubKey, string pin, HashAlgorithmName hashAlgorithmName)
    {
      _hashAlgorithm = hashAlgorithmName;
      _token11 = token;
      _token11.Pin = pin;
      _pubKey = pubKey;
    }

    public void BlockUpdate(byte[] input, int inOff, int length)
    {
      // Data is appended by copying into a new array; e.g. 10 buffered bytes plus a 5-byte block
      // give a 15-byte buffer.
      byte[] buffer = new byte[_buffer.Length + length];
      System.Array.Copy(_buffer, 0, buffer, 0, _buffer.Length);
      System.Array.Copy(input, inOff, buffer, _buffer.Length, length);
      _buffer = buffer;
    }

    public byte[] GenerateSignature()
    {
      // Signs everything buffered since construction or the last Reset in a single call to the
      // token.
      return _token11.Signature(_buffer, _pubKey, _hashAlgorithm);
    }

    /// <summary>
    /// There is nothing to initialise, because the token, key and hash were fixed in the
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
      BlockUpdate(new byte[] { input }, 0, 1);
    }

    public bool VerifySignature(byte[] signature)
    {
      return _token11.Verification(_buffer, signature, _pubKey, _hashAlgorithm);
    }
  }
}
