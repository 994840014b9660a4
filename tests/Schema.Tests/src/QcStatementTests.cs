using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using obderex.dss.Utils;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Xunit;

namespace Schema.Tests
{
    public class QcStatementTests
    {
        static Org.BouncyCastle.X509.X509Certificate Cert(params QCStatement[] statements)
        {
            using (var key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                var req = new CertificateRequest("CN=Test Seal, O=Test", key, HashAlgorithmName.SHA256);
                if (statements.Length > 0)
                    req.CertificateExtensions.Add(new X509Extension("1.3.6.1.5.5.7.1.3", new DerSequence(statements).GetDerEncoded(), false));
                var cert = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
                return new Org.BouncyCastle.X509.X509Certificate(cert.RawData);
            }
        }

        // The QC statements of a seal certificate.
        [Fact]
        public void SealCertificateReadsAsSeal()
        {
            var cert = Cert(new QCStatement(QcStatementUtil.QcCompilance), new QCStatement(QcStatementUtil.QcSSCD),
                new QCStatement(QcStatementUtil.QcType, new DerSequence(new DerObjectIdentifier("0.4.0.1862.1.6.2"))));

            QcStatementUtil qc = new QcStatementUtil(DssUtils.GetQCStatementsIdList(cert));

            Assert.Equal(QcStatementUtil.QcTypes.QcTypeSeal, qc.GetQcType());
            Assert.Equal("Pieczęć", qc.GetQcTypeAsString());
            Assert.True(qc.IsQualified());
            Assert.True(qc.IsQSCD());
        }

        // A certificate without QC statements, and one of another QC type.
        [Fact]
        public void OtherCertificatesDoNotReadAsSeal()
        {
            QcStatementUtil none = new QcStatementUtil(DssUtils.GetQCStatementsIdList(Cert()));
            Assert.Equal(("Nieznany", false), (none.GetQcTypeAsString(), none.IsQualified()));

            QcStatementUtil web = new QcStatementUtil(DssUtils.GetQCStatementsIdList(
                Cert(new QCStatement(QcStatementUtil.QcType, new DerSequence(new DerObjectIdentifier("0.4.0.1862.1.6.3"))))));
            Assert.Equal(QcStatementUtil.QcTypes.QcTypeWeb, web.GetQcType());
            Assert.False(web.IsQualified());
        }
    }
}
