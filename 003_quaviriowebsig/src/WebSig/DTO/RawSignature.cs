/*
 * Carries a signature algorithm name and the raw signature bytes, along with the inherited status
 * fields.
 */
namespace quavirio.websig.WebSig.DTO
{
  public class RawSignature : RemoteStatus
  {
    public string? Algorithm { get; set; }

    public byte[]? Value { get; set; }

    public RawSignature()
    { }
  }
}
