namespace wpe.access.impl
{
    /// <summary>
    /// Rozpoznanie statusu odpowiedzi usługi WPE: WAITING, SUCCESS (także "SUCCESS AlertASICS"), ERROR oraz TIMEOUT ustawiany lokalnie po wyczerpaniu odpytań.
    /// </summary>
    public class StatusHelper
    {
        public const string WAITING = "WAITING";
        public const string SUCCESS = "SUCCESS";
        public const string ERROR = "ERROR";
        public const string TIMEOUT = "TIMEOUT";

        private readonly string _status;

        public StatusHelper(string status)
        {
            _status = status;
        }
        /// <summary>
        /// Brak statusu w odpowiedzi
        /// </summary>
        public bool isEmpty()
        {
            return string.IsNullOrWhiteSpace(_status);
        }
        /// <summary>
        /// Operacja zakończona, także SUCCESS AlertASICS
        /// </summary>
        public bool isSuccess()
        {
            return _status != null && _status.StartsWith(SUCCESS);
        }
        public bool isWaiting()
        {
            return WAITING.Equals(_status);
        }
        public bool isFailed()
        {
            return ERROR.Equals(_status);
        }
        public bool isTimeout()
        {
            return TIMEOUT.Equals(_status);
        }
        /// <summary>
        /// Status spoza znanych wartości - odpowiedź, której nie można obsłużyć
        /// </summary>
        public bool isFatal()
        {
            return !isEmpty() && !isSuccess() && !isWaiting() && !isFailed() && !isTimeout();
        }
    }
}
