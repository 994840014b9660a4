using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Sends commands over the configured channel; failures come back as exceptions, not as
    /// results.
    /// </summary>
    public interface ICommandGateway
    {
        /// <summary>
        /// Wyślij komendę
        /// </summary>
        /// <param name="command">Komenda do wysłania.</param>
        /// <returns>
        /// Task bez rezultatu jeżeli sukces, w przeciwnym razie wyjątek.
        /// </returns>
        Task Send(ICommandDto command);

        /// <summary>
        /// Wyślij komendę i poczekaj na odpowiedź adresata
        /// </summary>
        /// <typeparam name="TResponse">Typ zwracanej odpowiedzi komendy</typeparam>
        /// <param name="command">Komenda do wysłania</param>
        /// <returns>
        /// Task z rezultatem odpowiedzi jeżeli sukces, w przeciwnym razie wyjątek.
        /// </returns>
        Task<TResponse> SendAndReceive<TResponse>(ICommandDto command);
    }
}
