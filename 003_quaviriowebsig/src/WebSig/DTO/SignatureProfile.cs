/*
 * Signature settings sent with the preparation request. ToString lists container, format,
 * packaging, level and digest algorithm but leaves out SignCert and Timestamp.
 */
namespace quavirio.websig.WebSig.DTO
{
  /**
   * JSON DTO dla parametrów signatury
   */
  public class SignatureProfile
  {
    public string? Container { get; set; }

    public string? Format { get; set; }

    public string? Packaging { get; set; }

    public string? Level { get; set; }

    public string? DigestAlg { get; set; }

    public byte[]? SignCert { get; set; }

    public string? Timestamp { get; set; }

    public override string ToString()
    {
      return "Kontener : " + Container + " | Format : " + Format + " | Pakowanie : " + Packaging + " | Poziom : " + Level + " | Algorytm : " + DigestAlg;
    }
  }
}
