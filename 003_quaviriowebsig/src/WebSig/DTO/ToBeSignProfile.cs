/*
 * Result of the preparation step: the value to sign, its digest algorithm and the profile bytes,
 * together with the status fields.
 */
namespace quavirio.websig.WebSig.DTO
{
  public class ToBeSignProfile : RemoteStatus
  {
    public byte[]? ValueToBeSigned { get; set; }

    public string? DigestAlgorithm { get; set; }

    public byte[]? ProfileToBeSigned { get; set; }

    public ToBeSignProfile()
    { }
  }
}
