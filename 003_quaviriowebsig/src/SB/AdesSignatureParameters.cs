namespace quavirio.websig.SB
{
  /// <summary>
  /// Base type for PAdES and XAdES settings; PASigner.Sign picks the builder by the runtime
  /// subtype.
  /// </summary>
  public class AdesSignatureParameters
  {
    /// <summary>
    /// Hashing algorithm to be used when signing and/or hashing the input data. Defaults to "SHA256".
    /// </summary>
    public string HashAlgorithm { get; set; } = "SHA256";
  }
}
