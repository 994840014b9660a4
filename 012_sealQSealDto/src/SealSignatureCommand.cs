/*
 * Request and response shapes for the /seal/signature route. The request names a seal through a
 * TokenSelector and carries the document, user data for the seal options, and SignatureFormat,
 * whose codes match the Signatures constants; its default 0 equals Signatures.AUTO. The string
 * SignatureType is marked obsolete.
 */
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.OpenApi;
using quavirio.common;
using pa.common;

namespace seal.QSealDto;

[OpenApiResponse(typeof(SealSignatureCommit))]
[OpenApiCommand("Signature", "Zlecenie pieczętowania", "Seals")]
[HttpCommand("/seal/signature")]
public class SealSignatureCommand : CommandDtoBase
{
    [OpenApiProperty("Dane certyfikatu potrzebne do wyboru właściwej pieczęci")]
    public Types.TokenSelector Selector { get; set; }

    /// <summary>
    /// Informacja o dokumencie do spieczętowania
    /// </summary>
    [OpenApiProperty("Dokument przeznaczony do pieczętowania")]
    public RemoteDocument Document { get; set; }

    /// <summary>
    /// Dane użytkownika do umieszczeniu w polu Opcja pieczątki
    /// </summary>
    [OpenApiProperty("Dane użytkownika potrzebne do umieszczeniu w opcjach pieczęci")]
    public UserDescription User { get; set; }

    /// <summary>
    /// Typ sygnatury
    /// </summary>
    [System.Obsolete]
    public string SignatureType { get; set; } = "AUTO";

    /// <summary>
    /// Requested signature format
    /// </summary>
    [OpenApiProperty("Typ sygnatury: 0 lub NULL - automatyczny, 1 - pades, 11 - xades detached, 12 - xades enveloped, 13 -xades enveliping")]
    public int SignatureFormat { get; set; } = 0;
}

/// <summary>
/// Reply to a seal request: the Status fields plus the signed document and the signer certificate's
/// state.
/// </summary>
public class SealSignatureCommit : Status
{
    public RemoteDocument SignedDocument { get; set; }

    /// <summary>
    /// Lets the caller see the signer certificate's validity and time to expiry along with the
    /// sealed document.
    /// </summary>
    public Types.CertificateStatus SignerCertStatus { get; set; }
}
