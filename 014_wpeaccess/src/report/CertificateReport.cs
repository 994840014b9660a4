using System.Collections.Generic;
using wpe.access.types;

namespace wpe.access.report
{
    /// <summary>
    /// Raport weryfikacji certyfikatu
    /// </summary>
    public class CertificateReport : RemoteStatus
    {
        /// <summary>
        /// Pobierz/Ustaw typ (Value = CERT <b>certifiateTypeCode</b> ) dostarczonego certyfikatu
        /// </summary>
        /// <value></value>
        public string CertType { get; set; }
        /// <summary>
        /// Pobierz/Ustaw listę gwarancji giełdowych (Value = LT_CERT <b>tlGuaranteeCode</b>)
        /// </summary>
        /// <value></value>
        public IList<string> TlsList {get;set;}
        /// <summary>
        /// Pobierz/Ustaw Czy wystawiono taki certyfikat
        /// </summary>
        /// <value></value>
        public bool? Qualified { get; set; }
        /// <summary>
        /// Pobierz/Ustaw lista błędów (Value = CER_CODE AVAIL:Response is not available)
        /// </summary>
        /// <value></value>
        public IList<string> Errors { get; set; } = new List<string>();
        /// <summary>
        /// Pobierz/Ustaw lista warningów
        /// </summary>
        /// <value></value>
        public IList<string> Warnings { get; set; } = new List<string>();
        /// <summary>
        /// Pobierz/Ustaw lista informacji
        /// </summary>
        /// <value></value>
        public IList<string> Infos { get; set; } = new List<string>();
        /// <summary>
        /// Pobierz/Czy dokument uznany
        /// </summary>
        /// <value></value>
        public int Validation { get; set; }
        /// <summary>
        /// Pobierz/Ustaw wstępna wskazówka, pochodzi z polityki walidacji (Value = CER_INDICATION) - TOTAL_PASSED, TOTAL_FAILED, INDETERMINATE
        /// </summary>
        /// <value></value>
        public string Indication { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Pobierz/Ustaw wstępna wskazówka, pochodzi z polityki walidacji (Value = CER_INDICATION) - TOTAL_PASSED, TOTAL_FAILED, INDETERMINATE
        /// </summary>
        /// <value></value>
        public string SubIndication { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Certyfikat
        /// </summary>
        /// <value></value>
        public Certificate Certificate { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Ścieżka certyfikacji, certyfikat od końcowego do pierwszego
        /// </summary>
        /// <value></value>
        public IList<Certificate> Chain { get; set; } = new List<Certificate>();
    }

}
