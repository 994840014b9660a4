using System.Threading;
using wpe.access.types;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Http;

namespace wpe.access.impl
{
    /// <summary>
    /// Obsługa usług start i stop
    /// </summary>
    public class StartStop : WebService
    {
        /// <summary>
        /// 1s przerwa
        /// </summary>
        private const int OneSec = 1000;
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="httpClient"></param>
        /// <param name="url"></param>
        protected StartStop(IHttpClient httpClient, string url) : base(httpClient, url) {
        }
        /// <summary>
        /// Wywołańe usługi, która zwraca identyfikator do dalszej realizacji
        /// </summary>
        /// <param name="function">Nazwa uslugi</param>
        /// <param name="data">Dane wejściowe</param>
        /// <param name="timeout">Odczekanie [s]</param>
        /// <returns>Obiekt GUID - id + timestamp</returns>
		protected async Task<GUID> Request(string function, object data, int timeout = 1) {
            // With the default timeout of 1 there are at most 2 calls with one 1-second pause
            // between them.
            int count = timeout;
            GUID guid;
            do
            {
			    guid = await RequestAsync<GUID>(function, data);
                if ((guid == null || guid.IsEmpty()) && count > 0)
                {
                    // Thread.Sleep blocks the calling thread inside an async method. Replacing it
                    // changes how the thread is used but not how long the wait is.
                    Thread.Sleep(OneSec);
                }
                else { 
                    break; 
                }
            } while (count-- > 0);
			// The result can still be null or empty when the retries run out, so callers have to
			// check IsEmpty themselves.
			return guid;
		}
        /// <summary>
        /// Odpytanie w pętli usługi o odpowiedź
        /// </summary>
        /// <typeparam name="T">Dziedziczony po RemoteStatus</typeparam>
        /// <param name="function">Nazwa usługi</param>
        /// <param name="guid">jak w <see cref="Request(string, object, int)"/></param>
        /// <param name="timeout">jak w <see cref="Request(string, object, int)"/></param>
        /// <returns>Odpowiedź przy użyciu obiektu klasy RemoteStatus</returns>
		protected async Task<T> Response<T>(string function, object guid, int timeout = 5) where T : RemoteStatus {
            // With timeout 5 there are up to 6 calls, one second apart, so a total wait of 5 seconds.
            int count = timeout;
			T remoteStatus;
            do {
			    remoteStatus = await RequestAsync<T>(function, guid);
                // A null response throws NullReferenceException. Only WAITING leads to another
                // poll, and every other status ends the loop.
                if (remoteStatus.IsWaiting() && count > 0) {
                    Thread.Sleep(OneSec);
                } else {
                    break;
                }
            } while( count-- > 0);
            // Marking the status as TIMEOUT lets callers tell exhausted polling apart from a
            // server that is still working.
            if (remoteStatus.IsWaiting()) {
                remoteStatus.Status = "TIMEOUT";
            }
            return remoteStatus;
		}
	}
}
