using System;
using System.Threading.Tasks;
using wpe.access.report;
using wpe.access.types;
using wpe.access.impl;
using BELLAREN.Infrastructure.Http;

namespace wpe.access
{
    /// <summary>
    /// Usługa weryfikacji certyfikatu
    /// Usługa pozwala na sprawdzenie certyfikatu przesłanego w kodowaniu PEM.
    /// </summary>
    public class WpeCertificate : StartStop, IWpe<CertificateReport>
    {
        /// <summary>
        /// Adres usługi weryfikującej certyfikat.
        /// </summary>
        private const string CERTIFICATE_RECEP = "certificate/reception";
        /// <summary>
        /// Adres usługi zwracającej raport z weryfikacji certyfikatu.
        /// </summary>
        private const string CERTIFICATE_ANSW = "certificate/answer";
        /// <summary>
        /// Read by Answer as the number of extra polls, made one second apart.
        /// </summary>
        private int _timeout = 5;
        /// <summary>
        /// Instancja klasy WpeCertificate
        /// </summary>
        /// <param name="httpClient">Instancja http klienta dostarczona do usługi BELLAREN</param>
        /// <param name="url">Adres bazowy usługi WPE - WebService</param>
        public WpeCertificate(IHttpClient httpClient, string url) : base(httpClient, url) {
        }
        /// <summary>
        /// Odczekanie [s] przed uznaniem odpowiedzi w kolejce
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }
        /// <summary>
        /// Wywołanie usługi <see cref="Reception(params object[])"/>
        /// </summary>
        /// <param name="pem">Certyfikat w kodowaniu PEM</param>
        /// <returns>Obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania</returns>
        public async Task<GUID> Reception(string pem) {
            return await Reception(new object[]{pem});
        }
        /// <summary>
        /// Przesłanie certyfikatu do usługi weryfikującej
        /// </summary>
        /// <param name="args">
        /// <ul>
        ///   <li>args[0] : Certyfikat w kodowaniu PEM (string)</li>
        /// </ul>
        /// </param>
        /// <returns>Obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania</returns>
        public async Task<GUID> Reception(params object[] args) {
            // Only a single string argument is accepted, so a null array, extra arguments or a
            // non-string value fail here before any network call is made.
            if (args?.Length != 1 || !(args[0] is string)) {
                throw new ArgumentException("Niewłaściwa liczba argumentów, powinno być: Reception(string arg)");
            }
            // Only Pem is filled in for this request, and Der is left unset.
            RemoteCertificate certificate = new RemoteCertificate {Pem = args[0] as string};
            // Request is called with its default timeout of 1, so an empty GUID is retried once
            // after a one-second pause and is then returned to the caller as it is.
            GUID guid = await Request(CERTIFICATE_RECEP, certificate);
            return guid;
        }
        /// <summary>
        /// Odpytywanie usługi zwracającej raport weryfikacji certyfikatu na podstawie przekazanego GUID (<see cref="Reception(params object[])"/>)
        /// </summary>
        /// <param name="guid">Identyfikator zwrócony przez metodę <see cref="Reception(params object[])"/></param>
        /// <returns>Raport weryfikacji certyfikatu</returns>
        public async Task<CertificateReport> Answer(GUID guid) {
            // The poll repeats once a second while the service reports WAITING, with _timeout used
            // as the retry count, so the default of 5 can block for about 5 seconds.
            CertificateReport report = await Response<CertificateReport>(CERTIFICATE_ANSW, guid, _timeout);
            return report;
        }
    }
}
