using System.Numerics;

namespace seal.QSealDto.Types;

/// <summary>
/// Certificate state after a check. TimeToExpireMs counts milliseconds, so one day is 86400000.
/// </summary>
public class CertificateStatus
{
    public TokenSelector Selector { get; set; }
    public bool IsValid { get; set; }
    /// <summary>
    /// A long is used because an int of milliseconds overflows after about 24.8 days.
    /// </summary>
    public long TimeToExpireMs { get; set; }

    /// <summary>
    /// null, jeżeli isvalid = true
    /// w przeciwnym przypadku zostanie wpisane
    /// uzasadnienie nieważności certyfikatu
    /// </summary>
    public string ReasonInvalidity { get; set; }
}
