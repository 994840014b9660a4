// Stands in for the WPE web service (certificate and signature validation, reports, stamps) that
// 014 wpe.access calls: POST <base>/<function> with a JSON body, JSON back. Each reception keeps what
// it received under a new id and returns {Id, Timestamp}; the first answer for an id is WAITING
// (Timeout 1), the next ones the report made from what was received:
//   certificate/reception {Pem}             -> CertificateReport (dates, chain built by the framework, QC statements)
//   verify/reception {SignedDocument, OriginalDocuments} -> SimpleReport (CMS/CAdES, PDF /ByteRange CMS,
//                                              XML signatures, checked with the framework); verify/dbase as answer
//   series/verify/reception {Documents}     -> SeriesSimpleReports (each document against the others)
//   report/reception {Guid, MimeType, KindReport} -> the verification report of Guid as an XML, HTML or PDF file
//   stamp/reception {Id, OriginalDocument}  -> the signed-over document (the given one, else the content of Id's
//                                              signed document); stamp/original {document} -> its signed-over content
// It holds no trusted list and reaches no time-stamping server: a chain that does not end in a root of
// this machine's store is INDETERMINATE (NO_CERTIFICATE_CHAIN_FOUND).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Stubs;

namespace WpeService
{
    public sealed class WpeServer : LoopbackServer
    {
        private static readonly JsonNodeOptions NodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        private const string TimeFormat = "yyyy-MM-ddTHH:mm:ss";

        private readonly ConcurrentDictionary<string, Job> _jobs = new ConcurrentDictionary<string, Job>();

        private sealed class Job
        {
            public JsonObject Result;
            public JsonNode Document;
            public bool Answered;
        }

        // port 0: a free port on 127.0.0.1
        public WpeServer(int port = 0)
        {
            Listen(port);
        }

        protected override Task Answer(HttpListenerContext ctx)
        {
            JsonNode reply;
            try
            {
                string text = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonNode body = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, NodeOptions);
                reply = ctx.Request.HttpMethod == "POST"
                    ? Handle(ctx.Request.Url.AbsolutePath.Trim('/'), body)
                    : Error("Dozwolona jest tylko metoda POST");
            }
            catch (Exception e)
            {
                reply = Error(e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
            return Task.CompletedTask;
        }

        private JsonNode Handle(string function, JsonNode body)
        {
            switch (function)
            {
                case "certificate/reception":
                    return Receive(CertificateReport(LoadCertificate((string)body["Pem"], body["Der"])));
                case "verify/reception":
                    return Receive(VerifyReport(body["SignedDocument"], Documents(body["OriginalDocuments"])), body["SignedDocument"]);
                case "series/verify/reception":
                    return Receive(SeriesReport(Documents(body["Documents"])));
                case "report/reception":
                    return Receive(ReportFile((string)body["Guid"]?["Id"], (string)body["MimeType"], (string)body["KindReport"]));
                case "stamp/reception":
                    JsonNode original = body["OriginalDocument"];
                    if (original == null && _jobs.TryGetValue((string)body["Id"] ?? "", out Job signed))
                        original = signed.Document;
                    return Receive(original == null ? Error("Brak dokumentu do pieczęci") : Original(original));
                case "stamp/original":
                    return Original(body);
                case "certificate/answer":
                case "verify/answer":
                case "verify/dbase":
                case "series/verify/answer":
                case "report/answer":
                case "stamp/answer":
                    return Answer((string)body?["Id"]);
                default:
                    return Error("Nieznana funkcja: " + function);
            }
        }

        private JsonObject Receive(JsonObject result, JsonNode document = null)
        {
            string id = Guid.NewGuid().ToString("N");
            result["Status"] ??= "SUCCESS";
            if (result.ContainsKey("ValidationId"))
                result["ValidationId"] = id;
            _jobs[id] = new Job { Result = result, Document = document?.DeepClone() };
            return new JsonObject { ["Id"] = id, ["Timestamp"] = DateTime.Now.ToString(TimeFormat) };
        }

        private JsonObject Answer(string id)
        {
            if (id == null || !_jobs.TryGetValue(id, out Job job))
                return Error("Nieznany identyfikator: " + id);
            lock (job)
            {
                if (!job.Answered)
                {
                    job.Answered = true;
                    return new JsonObject { ["Status"] = "WAITING", ["Timeout"] = 1 };
                }
            }
            return (JsonObject)job.Result.DeepClone();
        }

        private static JsonObject Error(string alert) => new JsonObject { ["Status"] = "ERROR", ["Alert"] = alert };

        // ---- certificates -------------------------------------------------------------------

        private static X509Certificate2 LoadCertificate(string pem, JsonNode der)
        {
            if (pem != null && pem.Contains("-----BEGIN"))
                return X509Certificate2.CreateFromPem(pem);
            byte[] bytes = pem != null ? Convert.FromBase64String(pem) : Convert.FromBase64String((string)der);
            return X509CertificateLoader.LoadCertificate(bytes);
        }

        /// <summary> 0 valid, 1 valid but untrusted, 2 invalid (the codes 003's CVResult uses) </summary>
        private static (int validation, string indication, string subIndication, X509Chain chain) Evaluate(X509Certificate2 cert, X509Certificate2Collection extra = null)
        {
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            if (extra != null)
                chain.ChainPolicy.ExtraStore.AddRange(extra);
            bool trusted = chain.Build(cert);
            DateTime now = DateTime.Now;
            if (now < cert.NotBefore)
                return (2, "FAILED", "NOT_YET_VALID", chain);
            if (now > cert.NotAfter)
                return (2, "FAILED", "EXPIRED", chain);
            if (trusted)
                return (0, "PASSED", null, chain);
            var bad = chain.ChainStatus.Where(s => s.Status != X509ChainStatusFlags.UntrustedRoot && s.Status != X509ChainStatusFlags.PartialChain).ToList();
            return bad.Count > 0
                ? (2, "FAILED", string.Join(", ", bad.Select(s => s.Status)), chain)
                : (1, "INDETERMINATE", "NO_CERTIFICATE_CHAIN_FOUND", chain);
        }

        private static JsonObject Describe(X509Certificate2 cert, string status = null) => new JsonObject
        {
            ["subjectDN"] = cert.Subject,
            ["issuerDN"] = cert.Issuer,
            ["certId"] = Convert.ToHexString(SHA256.HashData(cert.RawData)),
            ["serial"] = cert.SerialNumber,
            ["before"] = cert.NotBefore.ToString(TimeFormat),
            ["after"] = cert.NotAfter.ToString(TimeFormat),
            ["status"] = status
        };

        /// <summary> QC statements (1.3.6.1.5.5.7.1.3): QcCompliance and QcType (eSign, eSeal, web) </summary>
        private static (bool qualified, string type) QcStatements(X509Certificate2 cert)
        {
            bool qualified = false;
            string type = "UNKNOWN";
            X509Extension ext = cert.Extensions["1.3.6.1.5.5.7.1.3"];
            if (ext == null)
                return (false, type);
            AsnReader statements = new AsnReader(ext.RawData, AsnEncodingRules.DER).ReadSequence();
            while (statements.HasData)
            {
                AsnReader statement = statements.ReadSequence();
                string id = statement.ReadObjectIdentifier();
                if (id == "0.4.0.1862.1.1")
                    qualified = true;
                else if (id == "0.4.0.1862.1.6" && statement.HasData)
                {
                    AsnReader types = statement.ReadSequence();
                    string t = types.HasData ? types.ReadObjectIdentifier() : null;
                    type = t == "0.4.0.1862.1.6.1" ? "SIGNATURE" : t == "0.4.0.1862.1.6.2" ? "SEAL" : t == "0.4.0.1862.1.6.3" ? "WEB" : type;
                }
            }
            return (qualified, type);
        }

        private static JsonObject CertificateReport(X509Certificate2 cert)
        {
            var (validation, indication, subIndication, chain) = Evaluate(cert);
            var (qualified, type) = QcStatements(cert);
            return new JsonObject
            {
                ["CertType"] = type,
                ["Qualified"] = qualified,
                ["Validation"] = validation,
                ["Indication"] = indication,
                ["SubIndication"] = subIndication,
                ["Certificate"] = Describe(cert, indication),
                ["Chain"] = new JsonArray(chain.ChainElements.Select(e => (JsonNode)Describe(e.Certificate)).ToArray()),
                ["Errors"] = new JsonArray(chain.ChainStatus.Select(s => (JsonNode)s.StatusInformation.Trim()).ToArray()),
                ["TlsList"] = new JsonArray()
            };
        }

        // ---- signed documents ---------------------------------------------------------------

        private static List<JsonNode> Documents(JsonNode list) => list is JsonArray a ? a.Where(d => d != null).ToList() : new List<JsonNode>();

        private static byte[] Bytes(JsonNode doc) => doc?["Bytes"] is JsonNode b ? Convert.FromBase64String((string)b) : Array.Empty<byte>();

        private static JsonObject Hash(JsonNode doc) => new JsonObject
        {
            ["HexHash"] = Convert.ToHexString(SHA512.HashData(Bytes(doc))),
            ["Algorithm"] = "SHA512",
            ["Name"] = (string)doc?["Name"]
        };

        private static JsonObject VerifyReport(JsonNode signed, List<JsonNode> originals)
        {
            List<JsonObject> signatures = Signatures(Bytes(signed), originals.Select(Bytes).ToList());
            int valid = signatures.Count(s => (string)s["indication"] == "TOTAL_PASSED");
            return new JsonObject
            {
                ["ValidationId"] = null,
                ["DocumentName"] = (string)signed?["Name"],
                ["DocumentHash"] = Hash(signed),
                ["OrgDocHashes"] = new JsonArray(originals.Select(o => (JsonNode)Hash(o)).ToArray()),
                ["Valid"] = signatures.Count > 0 && valid == signatures.Count,
                ["ValidationTime"] = DateTime.Now.ToString(TimeFormat),
                ["SignaturesCount"] = signatures.Count,
                ["ValidSignaturesCount"] = valid,
                ["Signatures"] = new JsonArray(signatures.ToArray())
            };
        }

        private static JsonObject SeriesReport(List<JsonNode> documents)
        {
            var reports = new JsonArray();
            foreach (JsonNode doc in documents)
            {
                List<JsonNode> others = documents.Where(d => d != doc).ToList();
                List<JsonObject> signatures = Signatures(Bytes(doc), others.Select(Bytes).ToList());
                int valid = signatures.Count(s => (string)s["indication"] == "TOTAL_PASSED");
                reports.Add(new JsonObject
                {
                    ["DocumentName"] = (string)doc["Name"],
                    ["ValidationTime"] = DateTime.Now.ToString(TimeFormat),
                    ["PreIndication"] = signatures.Count == 0 ? "NO_SIGNATURE" : valid == signatures.Count ? "TOTAL_PASSED" : "TOTAL_FAILED",
                    ["Originals"] = new JsonArray(others.Select(o => (JsonNode)Hash(o)).ToArray()),
                    ["SignaturesCount"] = signatures.Count,
                    ["ValidSignaturesCount"] = valid,
                    ["Signatures"] = new JsonArray(signatures.Select(s => (JsonNode)new JsonObject
                    {
                        ["ValidationResult"] = (string)s["indication"],
                        ["ValidationComment"] = (string)s["subIndication"],
                        ["SignatureType"] = (string)s["signatureFormat"],
                        ["SigningTime"] = (string)s["signingTime"],
                        ["SigningCertificate"] = (string)s["certificates"]?[0]?["subjectDN"],
                        ["IssuingCertificate"] = (string)s["certificates"]?[0]?["issuerDN"],
                        ["ValidationTime"] = (string)s["validationTime"],
                        ["ValidationStatus"] = (string)s["indication"]
                    }).ToArray())
                });
            }
            return new JsonObject { ["ComplexValidationId"] = Guid.NewGuid().ToString("N"), ["Reports"] = reports };
        }

        /// <summary> The signatures found in a document: PDF (/ByteRange CMS), XML (ds:Signature) or CMS </summary>
        private static List<JsonObject> Signatures(byte[] document, List<byte[]> originals)
        {
            var found = new List<JsonObject>();
            string latin = Encoding.Latin1.GetString(document);
            if (latin.StartsWith("%PDF"))
            {
                foreach (Match m in Regex.Matches(latin, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]"))
                {
                    int[] r = Enumerable.Range(1, 4).Select(i => int.Parse(m.Groups[i].Value)).ToArray();
                    byte[] content = document.Skip(r[0]).Take(r[1]).Concat(document.Skip(r[2]).Take(r[3])).ToArray();
                    string hex = latin.Substring(r[0] + r[1], r[2] - r[0] - r[1]).Trim('<', '>', ' ');
                    found.AddRange(Cms(Convert.FromHexString(hex), content, "PAdES", found.Count));
                }
            }
            else if (latin.TrimStart().StartsWith("<"))
            {
                var xml = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                xml.LoadXml(Encoding.UTF8.GetString(document));
                foreach (XmlElement element in xml.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().ToList())
                    found.Add(Xml(xml, element, found.Count));
            }
            else
            {
                try
                {
                    found.AddRange(Cms(document, originals.FirstOrDefault(), "CAdES", 0));
                }
                catch (CryptographicException)
                {
                    // not a CMS signature: no signature found
                }
            }
            return found;
        }

        private static IEnumerable<JsonObject> Cms(byte[] cms, byte[] detachedContent, string format, int first)
        {
            AsnDecoder.ReadEncodedValue(cms, AsnEncodingRules.BER, out _, out _, out int length);
            var signed = detachedContent != null ? new SignedCms(new ContentInfo(detachedContent), true) : new SignedCms();
            signed.Decode(cms.AsSpan(0, length));
            int index = first;
            foreach (SignerInfo signer in signed.SignerInfos)
            {
                string error = null;
                try
                {
                    signer.CheckSignature(true);
                }
                catch (CryptographicException e)
                {
                    error = e.Message;
                }
                var time = signer.SignedAttributes.Cast<CryptographicAttributeObject>()
                    .SelectMany(a => a.Values.Cast<AsnEncodedData>()).OfType<Pkcs9SigningTime>().FirstOrDefault();
                yield return Signature(index++, format, signer.Certificate, signed.Certificates, error, time?.SigningTime);
            }
        }

        private static JsonObject Xml(XmlDocument xml, XmlElement element, int index)
        {
            var signed = new SignedXml(xml);
            signed.LoadXml(element);
            X509Certificate2 cert = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<X509Certificate2>()).FirstOrDefault();
            string error = null;
            try
            {
                if (cert == null || !signed.CheckSignature(cert, true))
                    error = "Podpis XML nie jest poprawny";
            }
            catch (CryptographicException e)
            {
                error = e.Message;
            }
            return Signature(index, "XAdES", cert, null, error, null);
        }

        private static JsonObject Signature(int index, string format, X509Certificate2 cert, X509Certificate2Collection extra, string error, DateTime? signingTime)
        {
            string indication, subIndication;
            if (error != null || cert == null)
                (indication, subIndication) = ("TOTAL_FAILED", cert == null ? "NO_SIGNING_CERTIFICATE_FOUND" : "SIG_CRYPTO_FAILURE");
            else
            {
                var (validation, _, sub, _) = Evaluate(cert, extra);
                (indication, subIndication) = validation == 0 ? ("TOTAL_PASSED", null) : validation == 1 ? ("INDETERMINATE", sub) : ("TOTAL_FAILED", sub);
            }
            var (qualified, _) = cert == null ? (false, null) : QcStatements(cert);
            return new JsonObject
            {
                ["signatureId"] = "S-" + index,
                ["signatureFormat"] = format,
                ["qualification"] = qualified ? "QES" : "NOT_QUALIFIED",
                ["indication"] = indication,
                ["subIndication"] = subIndication,
                ["errors"] = new JsonArray(error == null ? Array.Empty<JsonNode>() : new JsonNode[] { error }),
                ["certificates"] = cert == null ? new JsonArray() : new JsonArray(Describe(cert)),
                ["signingTime"] = signingTime?.ToString(TimeFormat),
                ["validationTime"] = DateTime.Now.ToString(TimeFormat)
            };
        }

        /// <summary> The signed-over content of a document: the content of an attached CMS signature, else the document </summary>
        private static JsonObject Original(JsonNode doc)
        {
            byte[] bytes = Bytes(doc);
            try
            {
                var signed = new SignedCms();
                signed.Decode(bytes);
                if (!signed.Detached)
                    bytes = signed.ContentInfo.Content;
            }
            catch (CryptographicException)
            {
                // not a CMS signature: the document is its own original
            }
            return new JsonObject { ["Status"] = "SUCCESS", ["Bytes"] = Convert.ToBase64String(bytes), ["Name"] = (string)doc["Name"], ["DigestAlg"] = "SHA256" };
        }

        // ---- report files -------------------------------------------------------------------

        private JsonObject ReportFile(string id, string mimeType, string kindReport)
        {
            if (id == null || !_jobs.TryGetValue(id, out Job job))
                return Error("Nieznany identyfikator walidacji: " + id);
            string[] formats = { "PDF", "HTML", "XML" };
            string format = new[] { kindReport, mimeType }.FirstOrDefault(f => formats.Contains(f?.ToUpperInvariant()))?.ToUpperInvariant() ?? "XML";
            string type = new[] { mimeType, kindReport }.FirstOrDefault(f => f != null && !formats.Contains(f.ToUpperInvariant())) ?? "simple";
            var lines = new List<KeyValuePair<string, string>>();
            Flatten(job.Result, "", lines);
            byte[] bytes = format == "PDF" ? Pdf(type, lines) : format == "HTML" ? Html(type, lines) : XmlReport(type, lines);
            return new JsonObject { ["Bytes"] = Convert.ToBase64String(bytes), ["Name"] = $"report-{id}.{format.ToLowerInvariant()}", ["DigestAlg"] = "SHA256" };
        }

        private static void Flatten(JsonNode node, string path, List<KeyValuePair<string, string>> lines)
        {
            if (node is JsonObject o)
                foreach (var p in o)
                    Flatten(p.Value, path.Length == 0 ? p.Key : path + "." + p.Key, lines);
            else if (node is JsonArray a)
                for (int i = 0; i < a.Count; i++)
                    Flatten(a[i], $"{path}[{i}]", lines);
            else if (node != null)
                lines.Add(new KeyValuePair<string, string>(path, node.ToString()));
        }

        private static byte[] XmlReport(string type, List<KeyValuePair<string, string>> lines) =>
            Encoding.UTF8.GetBytes(new XElement("report", new XAttribute("type", type),
                lines.Select(l => new XElement("entry", new XAttribute("name", l.Key), l.Value))).ToString());

        private static byte[] Html(string type, List<KeyValuePair<string, string>> lines) =>
            Encoding.UTF8.GetBytes($"<html><body><h1>Raport {WebUtility.HtmlEncode(type)}</h1><table>" +
                string.Concat(lines.Select(l => $"<tr><td>{WebUtility.HtmlEncode(l.Key)}</td><td>{WebUtility.HtmlEncode(l.Value)}</td></tr>")) +
                "</table></body></html>");

        /// <summary> A one-page PDF with one line of text per entry </summary>
        private static byte[] Pdf(string type, List<KeyValuePair<string, string>> lines)
        {
            string Escape(string s) => new string(s.Select(c => c < 128 ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var text = new StringBuilder($"BT /F1 12 Tf 30 810 Td (Raport {Escape(type)}) Tj ET\n");
            for (int i = 0; i < lines.Count && i < 64; i++)
                text.Append($"BT /F1 8 Tf 30 {790 - 12 * i} Td ({Escape(lines[i].Key + ": " + lines[i].Value)}) Tj ET\n");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
                $"<< /Length {text.Length} >>\nstream\n{text}endstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
