using nsoftware.SecureBlackbox;

namespace quavirio.websig.SB.Xades
{
  /// <summary>
  /// Enveloping XAdES BES; the input is handed to the signer as Base64 data.
  /// </summary>
  public class XadesEnvelopingParameters : XadesSignatureParameters
  {
    public XadesEnvelopingParameters() : base()
    {
      /// The XAdES form of the signature to build. See the notes for the XAdESForm property for more information.
      XadesForm = XAdESForms.xafBES;

      /// The type of the XMLDSIG signature to build. May be enveloping, enveloped, or detached. See the notes for the SignatureType property for more details.
      SignatureType = XMLSignatureTypes.xstEnveloping;
    }
  }
}
