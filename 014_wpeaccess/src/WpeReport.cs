using System.Threading.Tasks;
using wpe.access.report;
using wpe.access.types;
using wpe.access.impl;
using BELLAREN.Infrastructure.Http;

namespace wpe.access
{
    /// <summary>
    /// Usługa dostarczania raportu z walidacji
    /// Usługi pozwalają na pobieranie dowolnego raportu z realizacji sesji walidacji poprzez WebService. Raport może być określony jako prosty, szczegółowy, ETSI czy diagnostyczny. Raport może być sformatowany do postaci pliku PDF,HTML lub XML. Walidacja i generacja raportów odbywa się asynchronicznie względem pozostałych wywołań. Należy upewnić się, czy raport jest dostępny, operując na odpowiedzi zawierającej sygnalizację statusu obliczeń.
    /// </summary>
    public class WpeReport : StartStop, IWpe<RemoteStatusDocument>
    {
        /// <summary>
        /// Adres usługi dostarczającej raport walidacji dokumentu.
        /// </summary>
        private const string REPORT_RECEP = "report/reception"; 
        /// <summary>
        /// Adres usługi zwracającej raport walidacji dokumentu. Należy odpytywać z interwałem 1 sekundy.
        /// </summary>
        private const string REPORT_ANSW = "report/answer";
        /// <summary>
        /// Odczekanie [s] przed uznaniem odpowiedzi w kolejce
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }
        /// <summary>
        /// Used as the poll count; polls are one second apart.
        /// </summary>
        private int _timeout = 5;
        /// <summary>
        /// Instancja klasy WpeReport
        /// </summary>
        /// <param name="httpClient">Instancja http klienta dostarczona do usługi BELLAREN</param>
        /// <param name="url">Adres bazowy usługi WPE - WebService</param>
        public WpeReport(IHttpClient httpClient, string url) : base(httpClient, url){}
        /// <summary>
        /// Inicjacja przetwarzania danych przesłanych przez klienta na żądanym typie raportu z walidacji i żądany format raportu.
        /// </summary>
        /// <param name="args">
        /// <ul>
        ///   <li>args[0] : id sesji walidacji (GUID, np. ToString() lub obiektu GUID zwrócony przez usługę weryfikacji dokumentu</li>
        ///   <li>args[1] : typ raportu (ReportType)</li>
        ///   <li>args[2] : format raportu (ReportFormat)</li>
        /// </ul>
        /// </param>
        /// <returns>Zwraca obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania (odpytanie o w.w. raport)</returns>
        public async Task<GUID> Reception(params object[] args) {
            // The arguments are cast without checking the count or types, so a missing argument
            // throws IndexOutOfRangeException and a wrong enum type throws InvalidCastException.
            ReportType mime = (ReportType)args[1];
            ReportFormat type = (ReportFormat)args[2];
            // args[0] may be a GUID object or the session id as a string, as the parameter docs
            // allow. ReportType becomes MimeType and ReportFormat becomes KindReport.
            DataToReport data = new DataToReport{ Guid = args[0] as GUID ?? new GUID { Id = args[0] as string },MimeType = ReportHelper.text(mime), KindReport = ReportHelper.text(type)};
            GUID guid = await Request(REPORT_RECEP, data);
            return guid;
        }
        /// <summary>
        /// Odpytywanie o raport na podstawie przesłanego GUID (<see cref="Reception(params object[])"/>)
        /// </summary>
        /// <param name="guid">Identyfikator zwrócony przez metodę <see cref="Reception(params object[])"/></param>
        /// <returns>Obiekt RemoteStatusDocument gdzie odpowiedź została umieszczona w treści dokumentu</returns>
        public async Task<RemoteStatusDocument> Answer(GUID guid) {
            // With _timeout = 5 there are at most 6 calls and 5 pauses of 1 second each. A result
            // still WAITING after that has its Status rewritten to TIMEOUT.
            RemoteStatusDocument report = await Response<RemoteStatusDocument>(REPORT_ANSW, guid, _timeout);
            return report;
        }

        /// <summary>
        /// Wywołanie usługi <see cref="Reception (params object[])"/>
        /// </summary>
        /// <param name="guid">Identyfikator sesji walidacji zwrócony przez usługę weryfikującą dokument</param>
        /// <param name="reportType">Typ raportu walidacji: simple, detailed, etsi, diagnostic, custom</param>
        /// <param name="reportFormat">Format raportu: XML, HTML, PDF</param>
        /// <returns>Obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania</returns>
        public async Task<GUID> Reception(GUID guid, ReportType reportType, ReportFormat reportFormat) {
            return await Reception(new object[]{guid, reportType, reportFormat});
        }
    }
}
