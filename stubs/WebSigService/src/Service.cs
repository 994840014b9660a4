// Stands in for the WebSig signature service that 003 quavirio.websig.WebSig.WebSigClient calls (a remote
// service that cannot be had). It does the two-step CAdES work over HTTP on 127.0.0.1 (POST JSON to
// <base>/<function>, the functions named by the caller):
//   prepare   PrepareToBeSign{Documents, SignatureProfile{DigestAlg, SignCert, Packaging}} -> ToBeSignProfile:
//             the DER of the CMS signed attributes (content type, signing time, message digest of the
//             document, signing certificate v2) to be signed, and the profile that assemble needs back;
//   sign      ToBeSign{Bytes, DigestAlgorithm} -> RawSignature: signed with the service's own RSA key,
//             made at start (a remote signer's key);
//   assemble  DocumentToBuildWithSignature{Document, SignatureProfile, SignatureValue} -> RemoteFileWithStatus:
//             checks the document against the prepared digest and the signature against the certificate,
//             then builds a CMS SignedData (.p7s, the document inside unless Packaging is DETACHED).
// A request it cannot serve gets Status ERROR with the reason in Alert.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.Ess;
using PkcsObjectIdentifiers = Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers;
using AlgorithmIdentifier = Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using Stubs;

namespace WebSigService
{
    public sealed class Service : LoopbackServer
    {
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        private readonly AsymmetricCipherKeyPair _key;

        // port 0: a free port on 127.0.0.1
        public Service(int port = 0)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            _key = gen.GenerateKeyPair();
            Listen(port);
        }

        protected override Task Answer(HttpListenerContext ctx)
        {
            using (var response = ctx.Response)
            {
                string function = ctx.Request.Url.AbsolutePath.TrimStart('/');
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                object reply;
                try
                {
                    switch (ctx.Request.HttpMethod == "POST" ? function : null)
                    {
                        case "prepare": reply = Prepare(JsonSerializer.Deserialize<PrepareRequest>(body, Json)); break;
                        case "sign": reply = Sign(JsonSerializer.Deserialize<SignRequest>(body, Json)); break;
                        case "assemble": reply = Assemble(JsonSerializer.Deserialize<AssembleRequest>(body, Json)); break;
                        default:
                            response.StatusCode = 404;
                            return Task.CompletedTask;
                    }
                }
                catch (Exception e)
                {
                    reply = new Reply { Status = "ERROR", Alert = e.Message };
                }
                byte[] json = JsonSerializer.SerializeToUtf8Bytes(reply, reply.GetType());
                response.ContentType = "application/json";
                response.ContentLength64 = json.Length;
                response.OutputStream.Write(json, 0, json.Length);
            }
            return Task.CompletedTask;
        }

        private object Prepare(PrepareRequest request)
        {
            Document document = request?.Documents?.FirstOrDefault() ?? throw new ArgumentException("Brak dokumentu");
            Profile profile = request.SignatureProfile ?? throw new ArgumentException("Brak profilu podpisu");
            if (profile.Format != null && !profile.Format.Equals("CAdES", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Obsługiwany format to CAdES, nie " + profile.Format);
            string digestAlg = (profile.DigestAlg ?? "SHA256").ToUpperInvariant().Replace("-", "");
            X509Certificate cert = new X509CertificateParser().ReadCertificate(profile.SignCert ?? throw new ArgumentException("Brak certyfikatu podpisującego"));
            byte[] digest = DigestUtilities.CalculateDigest(digestAlg, document.Content());
            byte[] certHash = DigestUtilities.CalculateDigest("SHA256", cert.GetEncoded());

            var attributes = new DerSet(
                new Attribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)),
                new Attribute(CmsAttributes.SigningTime, new DerSet(new Time(DateTime.UtcNow))),
                new Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(digest))),
                new Attribute(PkcsObjectIdentifiers.IdAASigningCertificateV2, new DerSet(new SigningCertificateV2(new[] { new EssCertIDv2(certHash) }))));
            byte[] toBeSigned = attributes.GetEncoded(Asn1Encodable.Der);
            var prepared = new Prepared { DigestAlg = digestAlg, SignCert = profile.SignCert, Packaging = profile.Packaging, SignedAttributes = toBeSigned };
            return new ToBeSignProfile
            {
                Status = "SUCCESS",
                ValueToBeSigned = toBeSigned,
                DigestAlgorithm = digestAlg,
                ProfileToBeSigned = JsonSerializer.SerializeToUtf8Bytes(prepared)
            };
        }

        private object Sign(SignRequest request)
        {
            string digestAlg = (request?.DigestAlgorithm ?? "SHA256").ToUpperInvariant().Replace("-", "");
            ISigner signer = SignerUtilities.GetSigner(digestAlg + "WITHRSA");
            signer.Init(true, _key.Private);
            byte[] data = request?.Bytes ?? throw new ArgumentException("Brak danych do podpisu");
            signer.BlockUpdate(data, 0, data.Length);
            return new RawSignature { Status = "SUCCESS", Algorithm = "RSA_" + digestAlg, Value = signer.GenerateSignature() };
        }

        private object Assemble(AssembleRequest request)
        {
            Prepared prepared = JsonSerializer.Deserialize<Prepared>(request?.SignatureProfile ?? throw new ArgumentException("Brak profilu podpisu"), Json);
            Document document = request.Document ?? throw new ArgumentException("Brak dokumentu");
            RawSignature signature = request.SignatureValue ?? throw new ArgumentException("Brak sygnatury");
            X509Certificate cert = new X509CertificateParser().ReadCertificate(prepared.SignCert);
            byte[] content = document.Content();

            var attributes = (Asn1Set)Asn1Object.FromByteArray(prepared.SignedAttributes);
            var digest = (Asn1OctetString)new AttributeTable(attributes)[CmsAttributes.MessageDigest].AttrValues[0];
            if (!digest.GetOctets().SequenceEqual(DigestUtilities.CalculateDigest(prepared.DigestAlg, content)))
                return new Reply { Status = "ERROR", Alert = "Dokument różni się od przygotowanego do podpisu" };

            // RawSignature.Algorithm is <key>_<digest>, e.g. RSA_SHA256, ECDSA_SHA384
            string[] alg = (signature.Algorithm ?? "").Split('_');
            if (alg.Length != 2)
                throw new ArgumentException("Nieznany algorytm sygnatury " + signature.Algorithm);
            string signerName = alg[1] + "WITH" + alg[0];
            ISigner verifier = SignerUtilities.GetSigner(signerName);
            verifier.Init(false, cert.GetPublicKey());
            verifier.BlockUpdate(prepared.SignedAttributes, 0, prepared.SignedAttributes.Length);
            if (signature.Value == null || !verifier.VerifySignature(signature.Value))
                return new Reply { Status = "ERROR", Alert = "Sygnatura nie zgadza się z certyfikatem podpisującego" };

            var digestAlgorithm = new AlgorithmIdentifier(DigestUtilities.GetObjectIdentifier(prepared.DigestAlg), DerNull.Instance);
            AlgorithmIdentifier signatureAlgorithm = alg[0] == "RSA"
                ? new AlgorithmIdentifier(PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance)
                : new DefaultSignatureAlgorithmIdentifierFinder().Find(signerName);
            var signerInfo = new SignerInfo(new SignerIdentifier(new IssuerAndSerialNumber(cert.IssuerDN, cert.SerialNumber)),
                digestAlgorithm, attributes, signatureAlgorithm, new DerOctetString(signature.Value), null);
            bool detached = "DETACHED".Equals(prepared.Packaging, StringComparison.OrdinalIgnoreCase);
            var signedData = new SignedData(new DerSet(digestAlgorithm),
                new ContentInfo(CmsObjectIdentifiers.Data, detached ? null : new DerOctetString(content)),
                new DerSet(cert.CertificateStructure), null, new DerSet(signerInfo));
            return new SignedFile
            {
                Status = "SUCCESS",
                Bytes = new ContentInfo(CmsObjectIdentifiers.SignedData, signedData).GetEncoded(Asn1Encodable.Der),
                Name = Path.GetFileName(document.Name ?? "document") + ".p7s",
                MimeType = "application/pkcs7-signature"
            };
        }

        // The JSON the client sends and gets back (003 WebSig.DTO and quavirio.common.RemoteDocument)
        private class Document
        {
            public string Name { get; set; }
            public string BytesBase64 { get; set; }

            public byte[] Content() => Convert.FromBase64String(BytesBase64 ?? throw new ArgumentException("Brak treści dokumentu (BytesBase64)"));
        }

        private class Profile
        {
            public string Format { get; set; }
            public string Packaging { get; set; }
            public string DigestAlg { get; set; }
            public byte[] SignCert { get; set; }
        }

        private class PrepareRequest
        {
            public Document[] Documents { get; set; }
            public Profile SignatureProfile { get; set; }
        }

        private class SignRequest
        {
            public byte[] Bytes { get; set; }
            public string DigestAlgorithm { get; set; }
        }

        private class AssembleRequest
        {
            public Document Document { get; set; }
            public byte[] SignatureProfile { get; set; }
            public RawSignature SignatureValue { get; set; }
        }

        private class Prepared
        {
            public string DigestAlg { get; set; }
            public byte[] SignCert { get; set; }
            public string Packaging { get; set; }
            public byte[] SignedAttributes { get; set; }
        }

        private class Reply
        {
            public string Status { get; set; }
            public string Alert { get; set; }
        }

        private class ToBeSignProfile : Reply
        {
            public byte[] ValueToBeSigned { get; set; }
            public string DigestAlgorithm { get; set; }
            public byte[] ProfileToBeSigned { get; set; }
        }

        private class RawSignature : Reply
        {
            public string Algorithm { get; set; }
            public byte[] Value { get; set; }
        }

        private class SignedFile : Reply
        {
            public byte[] Bytes { get; set; }
            public string Name { get; set; }
            public string MimeType { get; set; }
        }
    }
}
