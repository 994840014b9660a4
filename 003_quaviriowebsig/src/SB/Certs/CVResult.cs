/*
 * Maps certificate-validation result codes to Polish descriptions. One table covers the overall
 * chain outcome and the other covers the detail flags, whose keys equal the powers of two in the
 * CvrDetailedResutl enum, so a combined detail value can be split into its set bits.
 */
using System.Collections.Generic;

namespace quavirio.websig.SB.Certs
{
    public static class CVResult
    {
        /// <summary>
        /// Each member is zero (success) or a distinct power of two, so several failures combine
        /// into one value with bitwise OR, for example cvrRevoked | cvrExpired = 10.
        /// </summary>
        public enum CvrDetailedResutl
        {
            cvrOK = 0,
            cvrBadData = 1,
            cvrRevoked = 2,
            cvrNotYetValid = 4,
            cvrExpired = 8,
            cvrInvalidSignature = 16,
            cvrUnknownCA = 32,
            cvrCAUnauthorized = 64,
            cvrCRLNotVerified = 128,
            cvrOCSPNotVerified = 256,
            cvrIdentityMismatch = 512,
            cvrNoKeyUsage = 1024,
            cvrBlocked = 2048,
            cvrFailure = 4096,
            cvrChainLoop = 8192,
            cvrWeakAlgorithm = 16384,
            cvrUserEnforced = 32768
        }

        /// <summary>
        /// Keys 0 to 3 cover the overall outcome codes; CertificateVerification.GetGeneralResult
        /// indexes this table directly, so a code outside these keys throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, string> GeneralResult = new Dictionary<int, string>()
        {
            { 0, "WAŻNY" },
            { 2, "NIEWAŻNY"},
            { 1, "WAŻNY ALE NIEZAUFANY"},
            { 3, "NIE MOŻNA DOKOŃCZYĆ WERYFIKACJI (brak dostępu do CA, CRL lub OCSP)"}
        };

        /// <summary>
        /// Entries are matched by bit rather than only by exact key: key 0 is chosen only when the
        /// detail value is exactly 0, while a value of 10 yields the entries for keys 2 and 8.
        /// </summary>
        public static readonly Dictionary<int, string> DetailedResult = new Dictionary<int, string>()
        {
            { 0, "Weryfikacja zakończona pozytwnie"},
            { 1, "Jeden lub więcej certyfikat w ścieżce walidacji jest niepoprawny"},
            { 2, "Jeden lub więcej certyfikat został unieważniony"},
            { 4, "Jeden lub więcej certyfikat nie jest jeszcze ważny"},
            { 8, "Jeden lub więcej certyfikat wygasł"},
            { 16, "Sygnatura certyfikatu jest niepoprawna"},
            { 32, "Certyfikat CA dla jednego lub więcej certyfikatów nie został znaleziony (niekompletny łańcuch zaufania)"},
            { 64, "Jeden lub więcej certyfikat nie jest prawidłowym CA"},
            { 128, "Jedna lub więcej lista CRL nie może być zweryfikowana"},
            { 256, "Jedna lub więcej odpowiedź OCSP nie może być zweryfikowan"},
            { 512, "Tożsamośc zasobu zabezpieczanego przez certyfikat nie jest tożsama z danymi zawartymi w certyfikacie (np. adres TLS lub e-mail)"},
            { 1024, "Obowiązkowy atrybut użycia klucza nie został uaktywniony w jednym z certyfikatów należących do łańcuch zaufania"},
            { 2048, "Jeden lub więcej certyfikat został zablokowany"},
            { 4096, "Ogólny błąd weryfikacji"},
            { 8192, "Zapętlony łańcuch zaufania, jeden z certyfikatów poświadcza rekursywnie samego siebie"},
            { 16384, "Zbyt słaby algorytm kryptograficzny stanowi zabezpieczenie certyfikatu lub danych o unieważnieniu"},
            { 32768, "Łancuch zaufania został uszkodzony w wyniku zewnętrznej modyfikacji"},
        };
    }
}
