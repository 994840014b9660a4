using System;

namespace wpe.access.types
{
    /// <summary>
    /// Identyfikator zdarzenia w usłudze WPE, zwracany z każdej usługi WPE.
    /// </summary>
	public class GUID
	{
        /// <summary>
        /// Pobierz/Ustaw Identifikator
        /// </summary>
        /// <value></value>
		public string Id { get; set; }
        /// <summary>
        /// Pobierz/Ustaw czas znacznika w formacie DateTime yyyy-MM-ddTHH:mm:ss (2019-11-23T13:41:11)
        /// </summary>
        /// <value></value>
		public string Timestamp { get; set; }

        /// <summary>
        /// Nowy piusty identyfikator, domyślnie ustawia bieżący czas dla znacznika czasu
        /// </summary>
        /// <returns></returns>
        public GUID() {
            // Local time, in the yyyy-MM-ddTHH:mm:ss format shown in the property summary.
            Timestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
        public override string ToString()
        {
            return "ID : " + Id + "\nTimestamp : " + Timestamp;
        }
        public bool IsEmpty() {
            // Only the Id decides emptiness. A fresh GUID always carries a Timestamp and so says
            // nothing about a server reply.
            return string.IsNullOrEmpty(Id);
        }
	}
}
