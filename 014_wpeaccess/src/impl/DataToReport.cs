using wpe.access.types;

namespace wpe.access.impl
{
    /// <summary>
    /// Opisuje żądanie o raport na podstawie wcześniejszego procesu weryfikacji podpisu. Jako wynik raportu oczekujemy typu prostego (simple), szczegółowego (detailed), ETSI lub niestandardowego raportu diagnostycznego (diagnostic). Domyślna polityka weryfikacji oraz domyślny typ raportu dla tego typu dat to odpowiednio simple i POLv4.
    /// </summary>
    internal class DataToReport
    {
		/// <summary>
		/// This class is sent as the request body, so the property names make up the wire format.
		/// </summary>
		public GUID Guid { get; set; }
		public string MimeType { get; set; }
		public string KindReport { get; set; }
    }
}
