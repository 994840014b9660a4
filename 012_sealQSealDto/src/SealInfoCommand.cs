/*
 * Request and response shapes for the /seal/info route, exposed in the OpenApi description under
 * the Seals group. A caller sends SealInfoCommand with a mode string, an optional certificate
 * selector and a validity-only flag. The reply, SealInfoCommit, extends Status with a
 * service-state string and one CertWrap entry per seal.
 */
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.OpenApi;
using System.Collections.Generic;
using pa.common;
using seal.QSealDto.Types;

namespace seal.QSealDto;

[OpenApiResponse(typeof(SealInfoCommit))]
[OpenApiCommand("Info", "Żądanie przesłania informacja o przyłączonych pieczęciach", "Seals")]
[HttpCommand("/seal/info")]
public class SealInfoCommand : CommandDtoBase
{
    [OpenApiProperty("Info", "INFO lub VERIFY, jeżeli VERIFY to zostanie wykonana weryfikacja certyfikatu")]
    public string Info { get; set; }

    [OpenApiProperty("Wyróżnik certyfikatu, jeżeli null to zostanie zwrócona informacja informacja dotycząca wszystkich zainstalowanych pieczęci")]
    public TokenSelector Selector { get; set; }

    [OpenApiProperty("Jeżeli true - to zostanie zwrócona tylko krótka infomacja o ważności certyfikatu")]
    public bool ValidityOnly { get; set; }
}

[OpenApiCommand("Info", "Zwrócona informacja", "Seals")]
public class SealInfoCommit : Status
{
    [OpenApiProperty("Informacja ogólna o stanie serwisu")]
    public string InfoType { get; set; } = "ON-LINE";

    [OpenApiProperty("Lista danych o poszczególnych pieczęciach")]
    public IList<CertWrap> CertInfos { get; set; } = new List<CertWrap>();

    public override string ToString()
    {
        // Builds a text dump: an InfoType line, a CertInfos header, then each CertWrap's own
        // multi-line text followed by a newline.
        var rcode = new System.Text.StringBuilder();
        rcode.Append("InfoType").Append(" : ").Append(InfoType).Append(System.Environment.NewLine);
        rcode.Append("CertInfos").Append(System.Environment.NewLine);
        // With no entries the output stops after the CertInfos header line.
        foreach (var it in CertInfos)
            rcode.Append(it.ToString()).Append(System.Environment.NewLine);

        return rcode.ToString();
    }
}
