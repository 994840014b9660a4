// Example: calls each library job of 002 (vHSM), 003 (signing, WebSig), 009 (trusted lists), 010 (challenge)
// and 014 (WPE) once against the stand-ins and prints what came back (see README, "Library jobs example").
// Settings from the environment: DSS_LOTL_URL (the list of trusted lists, read by 009), WEBSIG_SERVICE (the
// WebSig service, stubs/WebSigService), WPE_SERVICE (the WPE service, stubs/WpeService).
// It works in a fresh temporary folder: the PKCS#12 folder vHSM (hsm/), the ceremony's files, the signed file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using obderex.dss;
using obderex.dss.Utils;
using Org.BouncyCastle.X509;
using pa.common;
using quavirio.vhsm;
using quavirio.vhsm.Browse;
using quavirio.vhsm.Setup;
using quavirio.vhsm.Util;
using quavirio.websig.SB;
using quavirio.websig.Utils;
using quavirio.websig.WebSig;
using quavirio.websig.WebSig.DTO;
using wpe.access;
using wpe.access.types;
using Document = quavirio.common.RemoteDocument;
using WpeDocument = wpe.access.types.RemoteDocument;

namespace LibraryJobs
{
    public static class Program
    {
        private const string PIN = "1234";

        public static async Task Main()
        {
            string websig = Environment.GetEnvironmentVariable("WEBSIG_SERVICE");
            string wpe = Environment.GetEnvironmentVariable("WPE_SERVICE");
            string work = Path.Combine(Path.GetTempPath(), "library-jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "hsm")))
                File.Copy(file, Path.Combine(work, Path.GetFileName(file)));
            Directory.SetCurrentDirectory(work);
            Console.WriteLine("Folder roboczy: " + work);

            // 002 quavirio.vhsm
            IVhsm vhsm = null;
            await Job("002 vHSM z konfiguracji (IVhsm.GetInstance, Configuration)", () =>
            {
                vhsm = IVhsm.GetInstance("./vhsm.json");
                return vhsm.Configuration();
            });
            await Job("002 ceremonia kluczy (Ceremony.build)", () =>
            {
                new Ceremony("./pki.json").build();
                return string.Join(", ", Directory.GetFiles(work, "example-*.pem").Select(Path.GetFileName).OrderBy(n => n));
            });
            await Job("002 lista tokenów z certyfikatami (ListTokens)", () =>
                ListTokens.PrintTokenCertificates(new ListTokens(vhsm).GetTokensWithCertificates(10)));
            IToken seal = vhsm?.GetToken("example-seal", PIN);
            X509Certificate sealCert = seal?.GetCertificate();
            await Job("002 tokeny z certyfikatem o skrócie (GetTokensWith)", () =>
                string.Join(", ", vhsm.GetTokensWith(SHA256.HashData(sealCert.GetEncoded())).Select(t => t.Label + " (slot " + t.Slot + ")")));
            await Job("002 utworzenie i usunięcie tokenu (CreateToken, DeleteToken)", () =>
            {
                IToken created = vhsm.CreateToken(9, "example-new", PIN);
                string made = "utworzony: " + created.Label + " (slot " + created.Slot + ")";
                vhsm.DeleteToken(created);
                return made + "; po usunięciu GetToken: " + (vhsm.GetToken("example-new", PIN)?.Label ?? "null");
            });
            byte[] data = Encoding.UTF8.GetBytes("Dokument przykładowy do podpisu.");
            await Job("002 podpis i weryfikacja (IToken.Signature, Verification)", () =>
            {
                byte[] signature = seal.Signature(data, sealCert.GetPublicKey(), HashAlgorithmName.SHA256);
                return "sygnatura " + signature.Length + " B; weryfikacja: " + seal.Verification(data, signature, sealCert.GetPublicKey(), HashAlgorithmName.SHA256);
            });

            // 009 obderex.dss
            await JobAsync("009 kwalifikowane CA z listy zaufanej PL i ich deklaracje QC (DssCertificate, QcStatementUtil)", async () =>
            {
                var lines = new List<string>();
                foreach (X509Certificate ca in await new DssCertificate(null).GetCountryQcCaCertificatesX509("PL"))
                    lines.Add(ca.SubjectDN + ": " + new QcStatementUtil(DssUtils.GetQCStatementsIdList(ca)).PrintQcInfo());
                return string.Join(Environment.NewLine, lines);
            });

            // 010 pa.common
            await Job("010 wyzwanie szyfrowane hasłem (Autoryzacja.KeySharing, CzyAutoryzacjaPoprawna)", () =>
            {
                var challenge = new Autoryzacja("hasło współdzielone");
                return "wyzwanie " + challenge.Challange + ", zaszyfrowane " + challenge.EncryptedChallanegeB64
                    + "; poprawne: " + challenge.CzyAutoryzacjaPoprawna("hasło współdzielone");
            });

            // 003 quavirio.websig
            IList<X509Certificate> chain = seal?.GetChain(sealCert);
            await Job("003 PKCS#12 ze świeżym kluczem (StoreHelper.CreateP12Store)", () =>
            {
                var store = StoreHelper.CreateP12Store(chain);
                return string.Join(", ", store.Aliases.Cast<string>().Select(a => a + ": klucz " + store.IsKeyEntry(a) + ", łańcuch " + store.GetCertificateChain(a).Length));
            });
            await Job("003 żądanie skrótu DC-auth (HashDiger)", () =>
            {
                var diger = new HashDiger("example-key", "example-secret").AddStore(chain);
                diger.Request("żądanie podpisu");
                return "skrót: " + Convert.ToHexString(diger.Hash ?? new byte[0]);
            });
            var document = new Document { Name = "dokument.txt", Mime = "text/plain", BytesBase64 = Convert.ToBase64String(data) };
            await Job("003 podpis pieczęcią (PASigner.Sign, SHA384)", () =>
                Show(new PASigner((toBeSigned, alg) => seal.Signature(toBeSigned, sealCert.GetPublicKey(), AlgorithmUtil.NameOfAlgorithm(alg)))
                    .Sign(document, Pem.ToPem(sealCert), "SHA384")));
            var client = new WebSigClient(websig, seal);
            ToBeSignProfile prepared = null;
            RawSignature local = null;
            RemoteFileWithStatus signedFile = null;
            await JobAsync("003 WebSig: przygotowanie do podpisu (CallPrepareForSign)", async () =>
            {
                var profile = new SignatureProfile { Format = "CAdES", Packaging = "ENVELOPING", Level = "BASELINE_B", DigestAlg = "SHA256", SignCert = sealCert.GetEncoded() };
                prepared = await client.CallPrepareForSign("prepare", document, profile);
                return Show(prepared);
            });
            await JobAsync("003 WebSig: podpis zdalny (CallSignature)", async () => Show(await client.CallSignature("sign", prepared)));
            await Job("003 WebSig: podpis lokalny tokenem (LocalSignature)", () => Show(local = client.LocalSignature(prepared)));
            await JobAsync("003 WebSig: złożenie dokumentu z sygnaturą (CallAssembleDocumentWithSignature)", async () =>
            {
                signedFile = await client.CallAssembleDocumentWithSignature("assemble", document, prepared.ProfileToBeSigned, local);
                return Show(signedFile) + Environment.NewLine + "zapisany: " + Path.Combine(work, signedFile.Name);
            });

            // 014 wpe.access, over the BELLAREN IHttpClient
            IHttpClient http = HttpClientFactoryProvider.Factory.Get();
            var signed = new WpeDocument { Name = signedFile?.Name, Bytes = signedFile?.Bytes };
            var original = new WpeDocument { Name = document.Name, Bytes = data };
            await JobAsync("014 weryfikacja certyfikatu (WpeCertificate)", async () =>
            {
                var wpeCertificate = new WpeCertificate(http, wpe);
                return Show(await wpeCertificate.Answer(await wpeCertificate.Reception(Convert.ToBase64String(sealCert.GetEncoded()))));
            });
            GUID verified = null;
            await JobAsync("014 weryfikacja podpisanego dokumentu (WpeVerify)", async () =>
            {
                var wpeVerify = new WpeVerify(http, wpe);
                verified = await wpeVerify.Reception(signed, new List<WpeDocument> { original });
                return Show(await wpeVerify.Answer(verified));
            });
            await JobAsync("014 raport z weryfikacji (WpeReport)", async () =>
            {
                var wpeReport = new WpeReport(http, wpe);
                return Show(await wpeReport.Answer(await wpeReport.Reception(verified, ReportType.Simple, ReportFormat.Pdf)));
            });
            await JobAsync("014 znakowanie czasem (WpeStamp)", async () =>
            {
                var wpeStamp = new WpeStamp(http, wpe);
                return Show(await wpeStamp.Answer(await wpeStamp.Reception(verified, signed)));
            });
            await JobAsync("014 weryfikacja serii dokumentów (WpeSeries)", async () =>
            {
                var wpeSeries = new WpeSeries(http, wpe);
                return Show(await wpeSeries.Answer(await wpeSeries.Reception(new List<WpeDocument> { signed })));
            });
        }

        private static Task Job(string name, Func<string> job) => JobAsync(name, () => Task.FromResult(job()));

        // Runs one job and prints its result, or the exception it ended with, as the code reports it
        private static async Task JobAsync(string name, Func<Task<string>> job)
        {
            Console.WriteLine();
            Console.WriteLine("== " + name);
            try
            {
                Console.WriteLine(await job());
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }

        // The JSON of a reply, long values cut
        private static string Show(object reply)
        {
            string json = JsonSerializer.Serialize(reply, reply?.GetType() ?? typeof(object));
            return json.Length > 600 ? json.Substring(0, 600) + "…" : json;
        }
    }
}
