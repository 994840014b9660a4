using System;
using System.Threading.Tasks;
using wpe.access.report;
using wpe.access.types;
using wpe.access.impl;
using BELLAREN.Infrastructure.Http;

namespace wpe.access
{
    /// <summary>
    /// Usługa znakowania czasem
    /// Usługa stemplowania dostarcza funkcjonalność polegającą na dołączeniu pieczęci czasu w sygnaturach przechowywanych w WPE. Dołączenie pieczęci czasu wymaga pobrania pierwotnego dokumentu oraz opatrzenia go sygnaturą. Proces pobierania wykonywany jest przez cykliczne wywoływanie usługi <b>answer</b> do póki odpowiedź serwera nie będzie zawierała oczekiwanej sygnatury z informacją o sukcesie pobrania daty/czasu. Następnie, należy pobrać stan dokumentu dzięki usłudze <b>original</b>, która zwróci także stempel czasowy pobrany z serwera WPE.
    /// </summary>
    public class WpeStamp : StartStop, IWpe<RemoteStatusDocument>
    {
        /// <summary>
        /// Adres usługi no pobranie pieczęci czasu pobranie dokumentu podsygnaturowego.
        /// </summary>
        private const string STAMP_RECEP = "stamp/reception";
        /// <summary>
        /// Adres usługi zwracającej pieczęć czasowego. Należy odpytywać z interwałem 1 sekundy.
        /// </summary>
        private const string STAMP_ANSW = "stamp/answer";
        /// <summary>
        /// Adres usługi zwracającej dokument podsygnaturowy z naniesioną pieczęcią czasową.
        /// </summary>
        private const string STAMP_ORG = "stamp/original";
        /// <summary>
        /// Odczekanie [s] przed uznaniem odpowiedzi w kolejce
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }
        /// <summary>
        /// Shared by Answer and Original as the poll count; polls are one second apart.
        /// </summary>
        private int _timeout = 5;
        /// <summary>
        /// Instancja klasy WpeStamp
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="url">Adres WebSerwisu WPE</param>
        public WpeStamp(IHttpClient httpClient, string url) : base(httpClient, url) {
        }
        /// <summary>
        /// Inicjacja pobierania dokumentu podsygnaturowego przez system WPE z serwera DataTime
        /// </summary>
        /// <param name="args">
        /// <ul>
        ///   <li>args[0] : Identyfikator dokumentu z sygnaturą w systemie WPE (GUID)</li>
        ///   <li>args[1] : Dokument z sygnaturą (RemoteDocument)</li>
        /// </ul>
        /// </param>
        /// <returns>Identyfikator sesji</returns>
        public async Task<GUID> Reception(params object[] args) {
            // A direct cast, so anything other than a GUID throws InvalidCastException and a null
            // args[0] throws NullReferenceException on guid1.Id.
            GUID guid1 = (GUID) args[0];
            // Only the Id is sent. The GUID's Timestamp is dropped.
            DataToStamp data = new DataToStamp {Id = guid1.Id, OriginalDocument = args[1] as RemoteDocument };
            GUID guid = await Request(STAMP_RECEP, data);
            return guid;
        }
        /// <summary>
        /// Odpytywanie usługi zwracającej pieczęć czasową na podstawie przekazanego GUID (<see cref="Reception(params object[])"/>)
        /// </summary>
        /// <param name="guid">Identyfikator zwrócony przez metodę <see cref="Reception(params object[])"/></param>
        /// <returns></returns>
        public async Task<RemoteStatusDocument> Answer(GUID guid) {
            // Polls one second apart, the interval the endpoint description mentions.
            RemoteStatusDocument report = await Response<RemoteStatusDocument>(STAMP_ANSW, guid, _timeout);
            return report;
        }
        /// <summary>
        /// Wywołanie usługi <see cref="Reception (params object[])"/>
        /// </summary>
        /// <param name="fileSigId">Identyfikator dokumentu z sygnaturą w systemie WPE</param>
        /// <param name="originalDocument">Dokument z sygnaturą (RemoteDocument)</param>
        /// <returns></returns>
        public async Task<GUID> Reception(GUID fileSigId, RemoteDocument originalDocument) {
            return await Reception(new object[]{fileSigId, originalDocument});
        }
        /// <summary>
        /// Zażądanie pobrania dokumentu podsygnaturowego jeżeli nie ma go na liście <see cref="Answer(GUID)"/>
        /// </summary>
        /// <param name="document">Dokument z sygnaturą</param>
        /// <returns></returns>
        public async Task<RemoteStatusDocument> Original(RemoteDocument document) {
            // Sends the document itself as the request body instead of a GUID, and uses the same
            // WAITING poll and TIMEOUT marking as Answer.
            RemoteStatusDocument report = await Response<RemoteStatusDocument>(STAMP_ORG, document, _timeout);
            return report;
        }
    }

}
