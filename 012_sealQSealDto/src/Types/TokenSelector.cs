/*
 * Fields that pick one certificate: its hash, issuer DN, subject, CN and serial number.
 * SealInfoCommand and SealSignatureCommand use it to choose a seal, and CertificateStatus reports
 * it back.
 */
using BELLAREN.Infrastructure.OpenApi;
using System.Numerics;
using System.Security.Cryptography.X509Certificates;

namespace seal.QSealDto.Types;

public class TokenSelector
{
    [OpenApiProperty("Skrót certyfikatu")]
    public string Hash { get; set; }


    [OpenApiProperty("Wydawca certyfikatu - DN")]
    public string Issuer { get; set; }

    [OpenApiProperty("Posiadacz certyfikatu - CN")]
    public string Subject { get; set; }


    [OpenApiProperty("Krótka nazwa posiadacza certyfikayu - CN")]
    public string Cn { get; set; }

    /// <summary>
    /// Nullable, so a selector can leave the serial number unset.
    /// </summary>
    [OpenApiProperty("Numer seryjny certyfikatu")]
    public BigInteger? Serial { get; set; }
}
