// Stands in for quavirio.common.RemoteDocument from the house library quavirio.common (not to be had):
// the document a seal request carries and the sealed document it returns (003 PAsigner, Pades/XadesToBeSigned,
// WebSig DTOs; 012 SealSignatureCommand/Commit; 013 SealSigner). Only the members those callers use.
namespace quavirio.common
{
    /// <summary>
    /// Dokument przesyłany w żądaniu: treść w base64 albo adres, z którego należy ją pobrać.
    /// </summary>
    public class RemoteDocument
    {
        /// <summary>
        /// Nazwa dokumentu (z rozszerzeniem)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Typ MIME dokumentu, np. application/pdf, text/xml
        /// </summary>
        public string Mime { get; set; }

        /// <summary>
        /// Treść dokumentu w kodowaniu base64
        /// </summary>
        public string BytesBase64 { get; set; }

        /// <summary>
        /// Adres dokumentu, gdy treść nie jest przesłana w BytesBase64
        /// </summary>
        public string Url { get; set; }
    }
}
