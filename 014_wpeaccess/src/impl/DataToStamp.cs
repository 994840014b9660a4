using wpe.access.report;
using wpe.access.types;

namespace wpe.access.impl
{
    /// <summary>
    /// Dane wejściowe do sygnatury czasowej (POST)
    /// </summary>
    public class DataToStamp
    {
        /// <summary>
        /// Identyfikator dokumentu z sygnaturą w systemie WPE
        /// </summary>
        /// <value></value>
		public string Id { get; set; }
        /// <summary>
        /// Dokument z sygnaturą
        /// </summary>
        /// <value></value>
		public RemoteDocument OriginalDocument { get; set; }
    }
}
