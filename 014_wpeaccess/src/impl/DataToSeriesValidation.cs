using System.Collections.Generic;
using wpe.access.types;

namespace wpe.access.impl
{
    /// <summary>
    /// Dane przesłane do żądania weryfikacji wielu dokumentów
    /// </summary>
    internal class DataToSeriesValidation
    {
		public IList<RemoteDocument> Documents { get; set; }
    }
}
