/*
 * Drives a three-step signing exchange over RestClient. CallPrepareForSign sends one document and
 * a signature profile and gets back the value to sign. That value is then signed either remotely
 * by CallSignature or locally by LocalSignature through an IToken.
 * CallAssembleDocumentWithSignature sends the document, the profile bytes and the signature for
 * assembly and writes the returned file inside the current working directory. The constructor sets
 * the token and signing certificate once.
 */
using quavirio.common;
using quavirio.vhsm;
using quavirio.vhsm.Util;
using quavirio.websig.WebSig.DTO;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace quavirio.websig.WebSig
{
  public class WebSigClient
  {
    private X509Certificate? _sigCert;
    private IToken? _token;
    private RestClient _rest;


    /// <summary>
    /// _token stays null here, so LocalSignature needs an instance built from a token.
    /// </summary>
    public WebSigClient(string url, X509Certificate sigCert)
      : this(url)
    {
      _sigCert = sigCert;
      _token = null;
    }
    public WebSigClient(string url, IToken token)
      : this(url)
    {
      _token = token;
      // The signing certificate is taken from the token itself.
      _sigCert = token.GetCertificate();
    }

    private WebSigClient(string url)
    {
      _rest = new RestClient(url);
    }

    /// <summary>
    /// Wywołuje przygotowanie danych do podpisu
    /// </summary>
    public async Task<ToBeSignProfile?> CallPrepareForSign(string function, RemoteDocument remoteFile, SignatureProfile parms)
    {
      // The list sent holds exactly one document.
      var data = new PrepareToBeSign {
        Documents = [remoteFile],
        SignatureProfile = parms
      };

      var toBeSign = await _rest.RequestAsync<ToBeSignProfile>(function, data);
      return toBeSign;
    }

    /// <summary>
    /// Wywołuje podpisywanie przygoowtanych danych w procesie zdalnym
    /// </summary>
    public async Task<RawSignature?> CallSignature(string function, ToBeSignProfile stuff)
    {
      // Only the bytes and the digest algorithm are forwarded; SignCert is left unset.
      var toBeSign = new ToBeSign() {
        Bytes = stuff.ValueToBeSigned,
        DigestAlgorithm = stuff.DigestAlgorithm
      };

      var raw = await _rest.RequestAsync<RawSignature>(function, toBeSign);
      return raw;
    }

    /// <summary>
    /// Wywołuje podpisywanie przygoowtanych danych w procesie lokalnym
    /// </summary>
    public RawSignature LocalSignature(ToBeSignProfile stuff)
    {
      // Converts the digest algorithm name from the preparation result with AlgorithmUtil; the
      // same value is used both for the token call and for building the signature algorithm name.
      var alg = AlgorithmUtil.NameOfAlgorithm(stuff.DigestAlgorithm);

      // The token signs ValueToBeSigned and is given the public key of the signing certificate.
      var raw = _token.Signature(stuff.ValueToBeSigned, _sigCert.GetPublicKey(), alg);
      var sigType = AlgorithmUtil.ValusOfSignatureAlgorithm(_token.GetKeyType(), alg);

      return new RawSignature() {
        Algorithm = sigType,
        Value = raw
      };
    }

    /// <summary>
    /// Wywołuje składanie dokumentu z sygnaturą w procesie zdalnym
    /// </summary>
    public async Task<RemoteFileWithStatus> CallAssembleDocumentWithSignature(string function, RemoteDocument remoteFile, byte[] parms, RawSignature signature)
    {
      var docTo = new DocumentToBuildWithSignature() {
        Document = remoteFile,
        SignatureProfile = parms,
        SignatureValue = signature
      };

      var signedFile = await _rest.RequestAsync<RemoteFileWithStatus>(function, docTo);
      // The file name comes from the server, so ResolveOutputPath checks it before writing; null
      // Bytes make WriteAllBytes throw.
      File.WriteAllBytes(ResolveOutputPath(signedFile.Name), signedFile.Bytes);
      return signedFile;
    }

    private static string ResolveOutputPath(string? name)
    {
      if (name == null)
        throw new ArgumentNullException(nameof(name));
      // GetFullPath normalises "..". With the working directory /work, "out/a.pdf" resolves to
      // /work/out/a.pdf, while "../a.pdf" resolves to /a.pdf and is refused. An absolute name
      // replaces baseDir in Combine and is checked in the same way.
      string baseDir = Path.GetFullPath(Directory.GetCurrentDirectory());
      string fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
      // The trailing separator stops a sibling directory such as /work2 from passing the prefix
      // test against /work.
      string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
      if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
        throw new IOException("Nazwa pliku wskazuje poza katalog roboczy: " + name);
      return fullPath;
    }
  }
}
