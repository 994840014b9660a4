/*
 * Certificate description returned for each seal in SealInfoCommit.CertInfos. It holds issuer,
 * subject and CN names, the serial number, validity dates, a hash and nullable usage and
 * qualification markers, plus validation fields. ToString renders a subset of these as
 * newline-separated "label : value" lines; WalidacjaOpis and Informacja do not appear in that
 * text.
 */
using BELLAREN.Infrastructure.OpenApi;
using System;
using System.Numerics;

namespace seal.QSealDto.Types;

public class CertWrap
{
    [OpenApiProperty("Wydawca certyfikatu")]
    public string Issuer { get; set; }

    [OpenApiProperty("Posiadacz certyfikatu - pełna nazwa DN")]
    public string Subject { get; set; }

    [OpenApiProperty("Posiadacz certyfikatu - nazwa skrócowna CN")]
    public string Cn { get; set; }

    /// <summary>
    /// Held as a BigInteger, which can store a serial number of any length.
    /// </summary>
    [OpenApiProperty("Numer seryjny certyfikatu")]
    public BigInteger Serial { get; set; }

    [OpenApiProperty("Początkowa data ważności")]
    public DateTime NotBefore { get; set; }

    [OpenApiProperty("Końcowa data ważności")]
    public DateTime NotAfter { get; set; }

    [OpenApiProperty("Skrót certyfikatu")]
    public string Hash { get; set; }

    /// <summary>
    /// Nullable, so an entry can leave the usage unset.
    /// </summary>
    [OpenApiProperty("1 - podpis, 2 - pieczęć")]
    public int? Zastosowanie { get; set; }

    [OpenApiProperty("TRUE - kwalifikowany, FALSE - niekwalifikowany")]
    public bool? Kwalifikacja { get; set; }

    [OpenApiProperty("")]
    public int Walidacja { get; set; }

    [OpenApiProperty("PASSED - certyfikat ważny, FALSE - niekwalifikowany")]
    public string WalidacjaOpis { get; set; }

    [OpenApiProperty("Dodatkowa informacja")]
    public string Informacja { get; set; }



    public override string ToString()
    {
        // Only the value 1 gives "podpis"; 2, any other value and null all give "pieczęć".
        var tStr = Zastosowanie == 1 ? "podpis" : "pieczęć";

        // Lines are joined with "\n". Serial is written in hex, e.g. 4096 gives "1000". A null
        // Kwalifikacja prints as an empty value, and the dates use the current culture's format.
        return
            $"Issuer : {Issuer}\n" +
            $"Subject : {Subject}\n" +
            $"Name : {Cn}\n" +
            $"Serial : {Serial.ToString("X")}\n" +
            $"NotBefore : {NotBefore}\n" +
            $"NotAfter : {NotAfter}\n" +
            $"Hash : {Hash}\n" +
            $"Target : {tStr}\n" +
            $"Kwalifikowana : {Kwalifikacja}\n" +
            $"Walidacja : {Walidacja}"
            ;
    }
}
