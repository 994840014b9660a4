/*
 * JSON body for the assembly call: the document, the profile bytes given to
 * CallAssembleDocumentWithSignature, and the raw signature.
 */
using quavirio.common;

namespace quavirio.websig.WebSig.DTO
{
  /**
   * JSON DTO dla skladania dokumentu
   */
  public class DocumentToBuildWithSignature
  {
    public RemoteDocument Document { get; set; }

    public byte[] SignatureProfile { get; set; }

    public RawSignature SignatureValue { get; set; }

    public DocumentToBuildWithSignature()
    { }
  }
}
