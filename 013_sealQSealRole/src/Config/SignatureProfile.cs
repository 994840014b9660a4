namespace seal.QSealRole.Config;


/// <summary>
/// Dostarczane przez klienta parametry podpisu dokumentu
/// </summary>
//--------------------------------------------------------------------------
public enum SignatureProfile
//--------------------------------------------------------------------------
{
    /// <summary>
    /// Pieczęć elektroniczna dokumentu PDF
    /// </summary>
    PAdES = 0x01,

    /// <summary>
    /// XAdES_Detached
    /// </summary>
    XAdES_Detached = 11,

    /// <summary>
    /// XAdES_Enveloped
    /// </summary>
    XAdES_Enveloped = 12,

    /// <summary>
    /// XAdES_Enveloping
    /// </summary>
    XAdES_Enveloping = 13
}
