/*
 * Body of the remote signing call. WebSigClient.CallSignature fills Bytes and DigestAlgorithm and
 * leaves SignCert unset.
 */
namespace quavirio.websig.WebSig.DTO
{
  /**
   * JSON DTO dla nadawanie sygnatury
   */
  public class ToBeSign
  {
    public byte[]? Bytes { get; set; }

    public string? DigestAlgorithm { get; set; }

    public byte[]? SignCert { get; set; }

    public ToBeSign()
    { }
  }
}
