/*
 * Builds a XAdES signature with SecureBlackbox's Xadessigner, while a RemoteSignatureHandler
 * produces the signature value itself. Callers chain AddParameters, AddSigningCertificate,
 * AddPersonalData and AddDocument, then call Build, which runs SignExternal. During that call the
 * signer raises OnExternalSign with hex data; the handler signs it, and the hex result is written
 * back into the event. AddParameters must come before AddDocument, because the signature type it
 * sets decides how the document is fed to the signer.
 */
using quavirio.common;
using quavirio.websig.Utils;
using nsoftware.SecureBlackbox;
using pa.common;
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace quavirio.websig.SB.Xades
{
  /**
   * Sygnowanie XADES
   */
  public class XadesToBeSigned : AdesToBeSigned
  {
    /*
    * Signer XADES
    */
    private Xadessigner _signer;
    /*
    * RemoteSigning handler - podpisuje hashe
    */
    private RemoteSignatureHandler _remoteSignatureHandler;

    /// <summary>
    /// Lets the handler be replaced after construction; signingHandler reads it only while Build
    /// runs.
    /// </summary>
    public RemoteSignatureHandler RemoteSignature {
      get => _remoteSignatureHandler;
      set => _remoteSignatureHandler = value;
    }

    public XadesToBeSigned(RemoteSignatureHandler handler)
    {
      this._signer = new Xadessigner();
      _signer.RuntimeLicense = SBLicense.TheLicense;

      // Puts the signer's external crypto into external hash calculation mode, which the
      // SignExternal call in Build works with.
      _signer.ExternalCrypto.ExternalHashCalculation = true;

      _remoteSignatureHandler = handler;
    }

    /**
    * Meta DANE podpisywania ( Format, ALGORYTM )
    */
    public AdesToBeSigned AddParameters(AdesSignatureParameters parameters)
    {
      // A null argument also fails this test and gets the ArgumentException.
      if (!(parameters is XadesSignatureParameters))
        throw new ArgumentException("Wymagany typ to XadesSignatureParameters");

      XadesSignatureParameters xadesSignatureParameters = parameters as XadesSignatureParameters;

      // Only the form, the signature type and the hash algorithm are copied onto the signer here.
      _signer.NewSignature.XAdESForm = xadesSignatureParameters.XadesForm;
      _signer.NewSignature.SignatureType = xadesSignatureParameters.SignatureType;
      _signer.NewSignature.HashAlgorithm = xadesSignatureParameters.HashAlgorithm;

      return this;
    }

    /**
    * Certyfikat osoby fizycznej - podpisującej
    */
    public AdesToBeSigned AddSigningCertificate(Certificate certificate)
    {
      _signer.SigningCertificate = certificate;
      return this;
    }

    /**
     * Dodajemy trutsedChain
     */
    public AdesToBeSigned AddTrustedChain(CertificateList chain)
    {
      // Replaces the signer's list of trusted certificates with the given one.
      _signer.TrustedCertificates = chain;

      return this;
    }

    /**
   * remote - pobieramy parametry dokumentu z URL
   * - bytesBase64 - działanie na danych binarnych
   */
    public AdesToBeSigned AddDocument(RemoteDocument document)
    {
      Stream? source;
      if (document.Url == null) {
        byte[] bytes;
        try {
          // Text that is not valid Base64, such as raw XML, falls back to its UTF-8 bytes. A null
          // BytesBase64 makes both calls throw, so the second ArgumentNullException escapes.
          bytes = Convert.FromBase64String(document.BytesBase64);
        }
        catch {
          bytes = System.Text.Encoding.UTF8.GetBytes(document.BytesBase64);
        }
        source = new MemoryStream(bytes);
      }
      else {
        // When a Url is set, BytesBase64 is ignored and the content is read from the URL's
        // response stream.
        source = FileUtils.Url2Stream(document.Url);
      }

      // documentSource branches on the signature type that AddParameters has already set.
      documentSource(source, document.Name);
      return this;
    }

    /**
     * Dodatkowe informacje pozyskane w uwierzyrlnieniu SP
     */
    public AdesToBeSigned AddPersonalData(UserDescription personal)
    {
      string json = quavirio.vhsm.Util.Json.Serialize(personal, false);
      // Serializes the personal data to JSON and gives it to the signer as the claimed role text.
      _signer.Config("ClaimedRoleText=" + json);
      return this;
    }

    /**
    * Podpisuje dokument w XADES
    * Sygnatura hasha nadawana jest zdalnie przez handler,
    * zwracany jest podpisany dokument
    */
    public byte[] Build()
    {
      // The static setting is read at build time, so a change made after construction still
      // applies.
      if (PASigner.RSA_SIGNATURE_PADDING == "PSS") {
        _signer.Config("UsePSS=true");
      }

      _signer.OnExternalSign += signingHandler;
      _signer.SignExternal();

      byte[] built = _signer.OutputBytes;
      return built;
    }

    private void signingHandler(Object sender, XadessignerExternalSignEventArgs args)
    {
      // The signer passes the data as hex; it is converted to bytes for the handler, and the
      // handler's signature bytes are returned as hex.
      var data = Tools.FromHex(args.Data);
      var signature = _remoteSignatureHandler.Invoke(data, args.HashAlgorithm);
      args.SignedData = Tools.ToHex(signature);
    }

    bool isXmlDocument(byte[] doc)
    {
      return isXmlDocument(new MemoryStream(doc));
    }

    /// <summary>
    /// XDocument.Load serves only as a well-formedness test; the stream is rewound afterwards so
    /// the signer reads it from the start.
    /// </summary>
    bool isXmlDocument(Stream stream)
    {
      try {
        XDocument xmlDocument = XDocument.Load(stream);
        stream.Seek(0, SeekOrigin.Begin);
      }
      catch (XmlException) {
        if (stream.CanSeek)
          stream.Seek(0, SeekOrigin.Begin);
        return false;
      }
      return true;
    }

    void documentSource(Stream stream, string? name = null)
    {
      // An enveloped signature needs an XML host, so non-XML content is switched to an enveloping
      // signature that carries the data as Base64.
      if (_signer.NewSignature.SignatureType == XMLSignatureTypes.xstEnveloped) {
        if (isXmlDocument(stream)) {
          _signer.Config("InputType=XML");
          _signer.InputStream = stream;
        }
        else {
          _signer.NewSignature.SignatureType = XMLSignatureTypes.xstEnveloping;
          _signer.Config("InputType=base64");
          _signer.InputStream = stream;
        }
      }
      else if (_signer.NewSignature.SignatureType == XMLSignatureTypes.xstDetached) {
        _signer.Config("InputType=data");
        // The whole stream is copied into memory and added as a data reference under the document
        // name, or under a random GUID when no name was given.
        using (MemoryStream ms = new MemoryStream()) {
          stream.CopyTo(ms);
          if (name == null)
            name = Guid.NewGuid().ToString();
          _signer.AddDataReference(name, ms.ToArray());
        }
      }
      else if (_signer.NewSignature.SignatureType == XMLSignatureTypes.xstEnveloping) {
        _signer.Config("InputType=base64");
        _signer.InputStream = stream;
      }
    }
  }
}
