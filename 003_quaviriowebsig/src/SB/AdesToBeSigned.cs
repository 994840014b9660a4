/*
 * Declares a builder contract for signing jobs: each Add method returns an AdesToBeSigned so calls
 * can be chained, Build returns the output bytes, and the raw signing step goes through the
 * RemoteSignatureHandler delegate, which receives the data and a hash algorithm name.
 */
using quavirio.common;

namespace quavirio.websig.SB;

public interface AdesToBeSigned
{
    RemoteSignatureHandler RemoteSignature { get; set; }

    AdesToBeSigned AddDocument(RemoteDocument document);

    AdesToBeSigned AddParameters(AdesSignatureParameters parameters);

    AdesToBeSigned AddSigningCertificate(nsoftware.SecureBlackbox.Certificate certificate);

    AdesToBeSigned AddTrustedChain(nsoftware.SecureBlackbox.CertificateList chain);

    AdesToBeSigned AddPersonalData(pa.common.UserDescription personal);

    byte[] Build();
}

public delegate byte[] RemoteSignatureHandler(byte[] toBeSigned, string hashAlgorithm);
