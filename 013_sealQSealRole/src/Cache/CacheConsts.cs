/*
 * Builds and names the memory-cache keys. Per-certificate entries are keyed by the SHA-256 of the
 * certificate's DER encoding. Fixed entries use constant strings.
 */
using quavirio.vhsm.Util;
using Org.BouncyCastle.X509;

namespace seal.QSealRole.Cache;


public static class CacheConsts
{
    // Dane w pamięci cache
    
    //----------------------------------------------------------------------
    public static string IdCertyfikatu(X509Certificate cert)
    //----------------------------------------------------------------------
    {
        // a. SHA256 liczone dla certyfikatu
        return AlgorithmUtil.Sha256(cert.GetEncoded());
    }

    /// <summary>
    /// Key for the cached SealsConfig used by GetSealsCfg.
    /// </summary>
    public const string KONFIGURACJA_PIECZECI = "Seals Config";
    public const string WYNIK_WALIDACJI_PIECZECI = "Seals Validation";
}
