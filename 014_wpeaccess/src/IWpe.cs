using System.Threading.Tasks;
using wpe.access.types;

namespace wpe.access
{
    /// <summary>
    /// Usługa WPE wywoływana w dwóch krokach: przesłanie danych (reception) i odpytywanie o wynik (answer).
    /// </summary>
    /// <typeparam name="T">Odpowiedź usługi, dziedziczona po RemoteStatus</typeparam>
    public interface IWpe<T> where T : RemoteStatus
    {
        /// <summary>
        /// Odczekanie [s] przed uznaniem odpowiedzi w kolejce
        /// </summary>
        int Timeout { get; set; }
        /// <summary>
        /// Przesłanie danych do usługi
        /// </summary>
        /// <param name="args">Argumenty właściwe dla usługi</param>
        /// <returns>Obiekt GUID (z ID sesji i czasem ) - należy przekazać te dane do kolejnego wywołania</returns>
        Task<GUID> Reception(params object[] args);
        /// <summary>
        /// Odpytywanie usługi o odpowiedź na podstawie GUID zwróconego przez <see cref="Reception(object[])"/>
        /// </summary>
        /// <param name="guid">Identyfikator zwrócony przez metodę <see cref="Reception(object[])"/></param>
        /// <returns>Odpowiedź usługi</returns>
        Task<T> Answer(GUID guid);
    }
}
