using nsoftware.SecureBlackbox;
namespace quavirio.websig.SB.Xades
{
  /// <summary>
  /// Class XadesSignatureParameters interprets the signature format and other parameters. 
  /// </summary>
  public class XadesSignatureParameters : AdesSignatureParameters
  {
    /// The XAdES form of the signature to build. See the notes for the XAdESForm property for more information.
    public XAdESForms XadesForm { get; set; } = XAdESForms.xafBES;

    /// The XAdES version an output signature should conform to. See the notes for theXAdESVersion property for more information.
    public XAdESVersions XAdESVersion { get; set; } = XAdESVersions.xav132;

    /// The type of the XMLDSIG signature to build. May be enveloping, enveloped, or detached. See the notes for the SignatureType property for more details.
    public XMLSignatureTypes SignatureType { get; set; }

    /// The method to use to transform the document before computing digest. See theCanonicalizationMethod property's description for more information.
    public XMLCanonicalizationMethods CanonicalizationMethod { get; set; } = XMLCanonicalizationMethods.cxcmCanon;

    /// The URL to the custom timestamp server. Available in .NET versions of the component.
    public string? TimestampServer { get; set; }

    /// Selects how the signature should be revocation checked during its creation.
    public XadessignerRevocationChecks RevocationCheck { get; set; }

    /// Puts the component into the offline mode. Read more about the offline mode in the dedicated chapter of the component manual.
    public bool OfflineMode { get; set; }

    /// Permits the component to build a signature even if it failed to build a chain for the signing certificate or the chain failed validation. Use of this property is not recommended; if this property is set to true you should check the ValidationLog property to see whether any problems with chain building or validation occurred.
    public bool IgnoreChainValidationErrors { get; set; }
  }
}
