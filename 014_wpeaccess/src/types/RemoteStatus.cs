using wpe.access.impl;

namespace wpe.access.types
{
    /// <summary>
    /// Status odpowiedzi
    /// </summary>
	public class RemoteStatus
	{
        /// <summary>
        /// Pobierz/Ustaw status pracy usługi WPE. W przypadku normalnego przebiegu zwracana jest wartość WAITING, w przypadku zakończenia operacji - SUCCESS. Także przy problemach natury logicznej i merytorycznej w tej właściwości zwrócony będzie ERROR, a informacje o przyczynie zawarte w polu Alert. Ciąg SUCCESS AlertASICS jest zwrócony w przypadku akceptowanych plików w formatach ASiC-S. W przypadku zwrócenia ERROR w korzeniu usługi należy sprawdzać pola error, status i message. Zawierają one informacje na temat przyczyn pojawienia się problemu. 
        /// </summary>
        /// <value></value>
		public string Status { get; set; }
        /// <summary>
        /// Pobierz/Ustaw komunikat systemu WPE w przypadku, gdy status wskazuje błąd
        /// </summary>
        /// <value></value>
		public string Alert { get; set; }
        /// <summary>
        /// Określa czas należy odczekać jeżeli Status = WAITING, to czas w sekundach po którym serwis w spodziewany sposób udostępni rezultat żądania. Po upływie okresu Timeout należy spróbować jeszcze raz, rozważyć przekroczenie limitu odpytań lub skontaktować się z obsługą serwisu. Czas ten jest ustalany na bazie analiz wykonywanych na serwerze oraz historii obliczeń. Nie należy zakładać, że na daną operację wciąż obowiązuje Timeout z operacji wykonanej przed daną. Uwaga: Odczekanie zbyt długie pozwoli uzyskać odpowiedź, ale spowoduje nieoptymalną pracę usługi.
        /// </summary>
        /// <value></value>
        public int Timeout { get; set; }

        public bool IsSuccess() {
			// Each call builds a new StatusHelper from the current Status, so the result follows
			// later changes to Status.
			return new StatusHelper(Status).isSuccess();
		}
		public bool IsWaiting() {
			return new StatusHelper(Status).isWaiting();
		}
		public bool IsFailed() {
			return new StatusHelper(Status).isFailed();
		}
		public bool IsEmpty() {
			return new StatusHelper(Status).isEmpty();
		}
		/// <summary>
		/// A TIMEOUT status can be set locally by StartStop.Response after polling ends, so it does
		/// not only come from the server.
		/// </summary>
		public bool IsTimeout() {
			return new StatusHelper(Status).isTimeout();
		}
		public bool IsFatal() {
			return new StatusHelper(Status).isFatal();
		}
	}
}
