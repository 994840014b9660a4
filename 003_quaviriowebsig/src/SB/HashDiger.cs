/*
 * Obtains the hash that a SecureBlackbox Dcauth component reports for a remote signing request.
 * The constructor puts the key id and secret on both the component and its ExternalCrypto and
 * subscribes the handler. AddStore sets the signing certificate and Request processes the input,
 * after which the handler has stored the event's hash in Hash.
 */
using nsoftware.SecureBlackbox;
using Org.BouncyCastle.X509;
using System.Collections.Generic;

namespace quavirio.websig.SB
{
  public class HashDiger
  {
    /// <summary>
    /// Stays null until a request raises OnSignRequest.
    /// </summary>
    public byte[] Hash { get; private set; }

    protected Dcauth _dcauth;

    public HashDiger(string keyId, string keySecret)
    {
      _dcauth = new Dcauth();
      _dcauth.KeyId = _dcauth.ExternalCrypto.KeyID = keyId;
      _dcauth.KeySecret = _dcauth.ExternalCrypto.KeySecret = keySecret;

      _dcauth.OnSignRequest += SignReqHandler;
    }

    public HashDiger AddStore(IList<X509Certificate> chain)
    {
      // Only the first certificate of the chain is used as the signing certificate.
      byte[] blob = chain[0].GetEncoded();
      _dcauth.SigningCertificate = new Certificate(blob, 0, blob.Length);
      return this;
    }

    public void Request(string toSign)
    {
      _dcauth.Input = toSign;
      _dcauth.ProcessRequest();
    }

    private void SignReqHandler(object sender, DcauthSignRequestEventArgs e)
    {
      Hash = e.Hash;
    }
  }
}
