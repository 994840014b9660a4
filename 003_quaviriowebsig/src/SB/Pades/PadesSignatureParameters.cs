namespace quavirio.websig.SB.Pades
{
  /// <summary>
  /// Defaults to PAdES.BASELINE-B with a forced visible widget; PASigner always labels the output
  /// application/pdf.
  /// </summary>
  public class PadesSignatureParameters : AdesSignatureParameters
  {
    /// <summary>
    /// Represents the profile for a PDF signature as per ETSI EN 319 142. 
    /// For more information, refer to the documentation.
    /// Check the documentation
    /// </summary>
    public string Profile { get; set; } = "PAdES.BASELINE-B";
    /// <summary>
    /// Determines whether to force the visibility of the signature widget. Defaults to true.
    /// </summary>
    public bool ForceWidget { get; set; } = true;

    /// <summary>
    /// Determines the logo to be drawn in the background of signature widget.
    /// </summary>
    public string? BackgroundLogo { get; set; }
  }
}
