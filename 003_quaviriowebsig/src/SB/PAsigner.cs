/*
 * Turns a document and a PEM signing certificate into a signed RemoteDocument. The full Sign
 * overload chooses a PAdES or XAdES builder from the runtime type of the parameters, configures it
 * through chained Add calls and Base64-encodes what Build returns. The signature value itself
 * comes from the RemoteSignatureHandler given to the constructor, which is passed on to each
 * builder. The short Sign overload picks the parameter type from the document itself and then
 * delegates to the full overload.
 */
using quavirio.common;
using quavirio.vhsm.Util;
using quavirio.websig.SB.Pades;
using quavirio.websig.SB.Xades;
using quavirio.websig.Utils;
using nsoftware.SecureBlackbox;
using pa.common;
using System;
using System.IO;

namespace quavirio.websig.SB
{
  public class PASigner
  {
    /// <summary>
    /// XadesToBeSigned.Build reads this when it runs; because the field is static, setting it to
    /// "PSS" enables UsePSS for every later XAdES build in the process.
    /// </summary>
    public static string RSA_SIGNATURE_PADDING = "PKCS";

    private RemoteSignatureHandler _remoteSignatureHandler;

    public PASigner(RemoteSignatureHandler handler)
    {
      _remoteSignatureHandler = handler ?? throw new ArgumentNullException("Handler RemoteSignatureHandler nie może być NULL!");
    }

    /// <summary>
    /// PadesSignatureParameters is tested first, and XadesDetachedParameters and the other XAdES
    /// subclasses match the second branch; null or any other type reaches the exception.
    /// </summary>
    public virtual RemoteDocument Sign(RemoteDocument document, byte[] signingCertPem, AdesSignatureParameters parameters, UserDescription? personalData = null)
    {
      AdesToBeSigned adesToBeSigned;
      RemoteDocument signedDocument;

      // loading certificate
      Certificatemanager certificateManager = new Certificatemanager();
      certificateManager.RuntimeLicense = SBLicense.TheLicense;
      certificateManager.ImportCert(signingCertPem, null);

      // Bulding proper implementation of ADES signature

      if (parameters is PadesSignatureParameters) {
        adesToBeSigned = new PadesToBeSigned(_remoteSignatureHandler)
            .AddParameters(parameters)
            .AddSigningCertificate(certificateManager.Certificate)
            .AddPersonalData(personalData)
            .AddDocument(document);

        // For example, "umowa.pdf" becomes "umowa_sig.pdf", and a null name gives just "_sig".
        signedDocument = new RemoteDocument() { Name = extendName(document.Name, "_sig"), Mime = "application/pdf" };
      }
      else if (parameters is XadesSignatureParameters) {
        adesToBeSigned = new XadesToBeSigned(_remoteSignatureHandler)
            .AddParameters(parameters)
            .AddSigningCertificate(certificateManager.Certificate)
            .AddPersonalData(personalData)
            .AddDocument(document);

        // The original extension is kept, so "umowa.xml" becomes "umowa.xml.xades" and a PDF
        // signed as XAdES, "scan.pdf", becomes "scan.pdf.xades".
        signedDocument = new RemoteDocument() { Name = extendName(document.Name, "") + ".xades", Mime = "text/xml" };
      }
      else {
        throw new ArgumentException(string.Format("Niedozwolony typ parametrów {0}", parameters?.GetType()));
      }

      /// Geting signed document as byte[]
      byte[] stuff = adesToBeSigned.Build();
      signedDocument.BytesBase64 = System.Convert.ToBase64String(stuff);
      return signedDocument;
    }

    public virtual RemoteDocument Sign(RemoteDocument document, byte[] signingCertPem, string hashAlg = "SHA256")
    {
      AdesSignatureParameters adesParms;
      {
        // The MIME check short-circuits. Otherwise the Base64 content is decoded and tested for
        // the "%PDF-" header, and content that is not valid Base64 throws FormatException here.
        if (document.Mime == "application/pdf" || (document.BytesBase64 != null && FileUtils.IsPdf(Convert.FromBase64String(document.BytesBase64)))) {
          adesParms = new PadesSignatureParameters();
        }
        else {
          // Anything not recognised as PDF, including a document with neither a PDF MIME type nor
          // any content, gets a detached XAdES signature.
          adesParms = new XadesDetachedParameters();
        }
      }
      adesParms.HashAlgorithm = hashAlg;

      // This overload passes no personal data.
      return Sign(document, signingCertPem, adesParms);
    }

    private string extendName(string? fileName, string sub)
    {
      // For a null name, Path returns null, and interpolation writes null as empty text.
      string basename = Path.GetFileNameWithoutExtension(fileName);
      string extension = Path.GetExtension(fileName);
      return $"{basename}{sub}{extension}";
    }
  }
}
