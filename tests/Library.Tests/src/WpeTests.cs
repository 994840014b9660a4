using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;
using wpe.access;
using wpe.access.report;
using wpe.access.types;
using WpeService;
using Xunit;
using ContentInfo = System.Security.Cryptography.Pkcs.ContentInfo;

namespace Library.Tests
{
    /// <summary>
    /// 014 over the BELLAREN IHttpClient against the WPE service stand-in on a free port.
    /// </summary>
    public class WpeTests
    {
        private static readonly WpeServer Server = new WpeServer();
        private static readonly byte[] CONTENT = Encoding.UTF8.GetBytes("Dokument do weryfikacji");
        private static IHttpClient Http => HttpClientFactoryProvider.Factory.Get();
        private static string Url => Server.BaseAddress.ToString();

        private static RemoteDocument Signed()
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=Test Seal, O=Test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                {
                    var cms = new SignedCms(new ContentInfo(CONTENT), false);
                    cms.ComputeSignature(new CmsSigner(cert));
                    return new RemoteDocument { Name = "dokument.txt.p7s", Bytes = cms.Encode() };
                }
            }
        }

        // The verification of a signed document, polled past WAITING, and its report as a PDF.
        [Fact]
        public async Task VerificationAndItsReport()
        {
            var verify = new WpeVerify(Http, Url);
            GUID id = await verify.Reception(Signed(), new List<RemoteDocument> { new RemoteDocument { Name = "dokument.txt", Bytes = CONTENT } });
            SimpleReport report = await verify.Answer(id);

            Assert.True(report.IsSuccess());
            Assert.Equal(("dokument.txt.p7s", 1), (report.DocumentName, report.SignaturesCount));

            var wpeReport = new WpeReport(Http, Url);
            RemoteStatusDocument pdf = await wpeReport.Answer(await wpeReport.Reception(id, ReportType.Simple, ReportFormat.Pdf));
            Assert.True(pdf.IsSuccess());
            Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf.Bytes, 0, 4));
        }

        // With no poll left: an answer still WAITING is marked TIMEOUT.
        [Fact]
        public async Task AnswerStillWaitingWhenThePollsRunOutIsTimeout()
        {
            var series = new WpeSeries(Http, Url) { Timeout = 0 };

            SeriesSimpleReports reports = await series.Answer(await series.Reception(new List<RemoteDocument> { Signed() }));

            Assert.True(reports.IsTimeout());
            Assert.False(reports.IsSuccess());
        }

        // An id the service does not know: the answer is an error, neither success nor waiting.
        [Fact]
        public async Task AnswerForAnUnknownIdFails()
        {
            RemoteStatusDocument stamp = await new WpeStamp(Http, Url).Answer(new GUID { Id = "nieznany" });

            Assert.True(stamp.IsFailed());
            Assert.False(stamp.IsSuccess() || stamp.IsWaiting());
        }
    }
}
