using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using wpe.access.report;
using wpe.access.impl;
using wpe.access.types;
using BELLAREN.Infrastructure.Http;
using System.Text.Json;

namespace wpe.access
{
    /// <summary>
    /// Weryfiacja dokumentu
    /// Usługa walidująca dokument opatrzony jedną lub wieloma sygnaturami oraz ewentualnie przesłanymi plikami podsygnaturowymi
    /// </summary>
    public class WpeVerify : StartStop, IWpe<SimpleReport>
    {
        /// <summary>
        /// Adres usługi walidującej dokument.
        /// </summary>
        private const string VERIFY_RECEP = "verify/reception";
        /// <summary>
        /// Adres usługi zwracającej raport z walidacji dokumentu. Należy odpytywać z interwałem 1 sekundy.
        /// </summary>
        private const string VERIFY_ANSW = "verify/answer";
        /// <summary>
        /// Adres usługi służącej diagnostyce działania WPE poprzez pobranie danych pobranych z bazy danych po zakończeniu operacji zwróconej przez usługę <see cref="VERIFY_ANSW"/> i omówionej wcześniej. Identyfikatorem operacji jest w tym przypadku identyfikator weryfikacji.
        /// </summary>
        private const string VERIFY_DBASE = "verify/dbase";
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
        /// Instancja klasy WpeVerify
        /// </summary>
        /// <param name="httpClient">Instancja http klienta dostarczona do usługi BELLAREN</param>
        /// <param name="url"></param>
        public WpeVerify(IHttpClient httpClient, string url) : base(httpClient, url) {
        }
        /// <summary>
        /// Odpytuje usługi WPE zwracającej odpowiedź z weryfikacji dokumentu i sygnatur
        /// </summary>
        /// <param name="guid">Identyfikator zwrócony codzięki wywołaniu <see cref="Reception(params object[])"/></param>
        /// <returns>Raport walidacji</returns>
        public async Task<SimpleReport> Answer(GUID guid) {
            // Blocks up to about _timeout seconds, which is 5 seconds with the default.
            SimpleReport report = await Response<SimpleReport>(VERIFY_ANSW, guid, _timeout);
            return report;
        }
        /// <summary>
        /// Wysyłanie żądania wykonania weryfikacji dokumentu
        /// </summary>
        /// <param name="args">
        /// <ul>
        ///   <li>args[0] : Dokument do weryfikacji, opcjonalnie z sygnaturą w kodowaniu CAdES lub XAdES</li>
        ///   <li>args[1] : Lista dokumentów pierwotnych, których funkcjonują jako pliki podsygnaturowe</li>
        ///   <li>args[2] : (opcjonalnie) Dowolny ciąg kontrolny</li>
        /// </ul>
        /// </param>
        /// <returns>Obiekt GUID (z ID sesji i czasem) - należy przekazać te dane do kolejnego wywołania</returns>
        public async Task<GUID> Reception(params object[] args) {
            // A third argument is optional, and Control becomes null when it is missing or is not
            // a string. Wrong types for the first two arguments become null rather than throwing.
            DataToValidate data = new DataToValidate {SignedDocument = args[0] as RemoteDocument, OriginalDocuments = args[1] as IList<RemoteDocument>, Control = args.Length > 2 ? args[2] as string : null};
            GUID guid = await Request(VERIFY_RECEP, data);
            return guid;

        }
        /// <summary>
        /// Wywołanie usługi <see cref="Reception (params object[])"/>
        /// </summary>
        /// <param name="signedDocument">Dokument do weryfikacji, opcjonalnie z sygnaturą w kodowaniu CAdES lub XAdES</param>
        /// <param name="originalDocuments">Lista dokumentów pierwotnych, których funkcjonują jako pliki podsygnaturowe</param>
        /// <param name="control">(opcjonalnie) Dowolny ciąg kontrolny</param>
        /// <returns>Obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania</returns>
        public async Task<GUID> Reception(RemoteDocument signedDocument, IList<RemoteDocument> originalDocuments , string control = null) {
            // The typed overload always passes three elements, so the length check above sees
            // control even when it is null.
            return await Reception(new object[]{signedDocument, originalDocuments, control});
        }
        /// <summary>
        /// Pobranie danych po zakończeniu operacji zwróconej przez usługę <see cref="Answer(GUID)"/>
        /// </summary>
        /// <param name="guid">Identyfikator sesji weryfikacji</param>
        /// <returns></returns>
        public async Task<SimpleReport> DBase(GUID guid) {
            // Polled exactly like Answer, including the TIMEOUT rewrite while the result is still
            // WAITING.
            SimpleReport report = await Response<SimpleReport>(VERIFY_DBASE, guid, _timeout);
            return report;
        }
    }
}
