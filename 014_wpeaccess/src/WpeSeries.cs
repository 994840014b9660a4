using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using wpe.access.report;
using wpe.access.types;
using wpe.access.impl;
using BELLAREN.Infrastructure.Http;

namespace wpe.access
{
    /// <summary>
    /// Weryfikacja wielu dokumentów.
    /// Usługi pozwalają na sprawdzenie złożonych wielu dokumentów (które mogą lub nie być połączone sygnaturami w ramach jednego dokumentu) - to zwracane są raporty simple.
    /// </summary>
    public class WpeSeries : StartStop, IWpe<SeriesSimpleReports>
    {
        /// <summary>
        /// Adres usługi walidującej wiele dokumentów
        /// </summary>
        private const string SERIES_RECEP = "series/verify/reception";
        /// <summary>
        /// Adres usługi zwracającej raport z walidacji wielu dokumentów
        /// </summary>
        private const string SERIES_ANSW = "series/verify/answer";
        /// <summary>
        /// Odczekanie [s] przed uznaniem odpowiedzi w kolejce
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }
        /// <summary>
        /// Longer than the other services because several documents are validated in one session.
        /// </summary>
        private int _timeout = 15;
        /// <summary>
        /// Instancja klasy WpeSeries
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="url"></param>
        public WpeSeries(IHttpClient httpClient, string url) : base(httpClient, url) {
        }
        /// <summary>
        /// Przesłanie do usługi walidującej dokumenty z żądaniem walidacji
        /// </summary>
        /// <param name="args">
        /// <ul>
        ///   <li>args[0] : Lista dokumentów (IList<RemoteDocument>)</li>
        /// </ul>
        /// </param>
        /// <returns>Obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania</returns>
        public async Task<GUID> Reception(params object[] args) {
            // A value that is not an IList<RemoteDocument> becomes null rather than throwing, so
            // the request goes out with no documents.
            DataToSeriesValidation dataSeries = new DataToSeriesValidation {Documents = args[0] as IList<RemoteDocument>};
            GUID guid = await Request(SERIES_RECEP, dataSeries);
            return guid;
        }
        /// <summary>
        /// Odpytywanie usługi zwracającej raporty walidacji na podstawie przekazanego GUID (<see cref="Reception(params object[])"/>)
        /// </summary>
        /// <param name="guid">Identyfikator zwrócony przez metodę <see cref="Reception(params object[])"/></param>
        /// <returns></returns>
        public async Task<SeriesSimpleReports> Answer(GUID guid) {
            // The default of 15 allows up to 16 calls with 1-second pauses, which is about 15
            // seconds of blocking in the worst case.
            SeriesSimpleReports reports = await Response<SeriesSimpleReports>(SERIES_ANSW, guid, _timeout);
            return reports;
        }

        /// <summary>
        /// This typed overload wraps the list in a one-element array so it takes the params path.
        /// </summary>
        public async Task<GUID> Reception(IList<RemoteDocument> documents) {
            return await Reception(new object[]{documents});
        }
    }

}
