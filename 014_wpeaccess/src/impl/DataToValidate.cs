using System.Collections.Generic;
using wpe.access.types;

namespace wpe.access.impl
{
    /// <summary>
    /// Dane wejściowe dla usługi <see cref="WpeVerify.Reception(params object[])"/>
    /// </summary>
    internal class DataToValidate
    {
        /// <summary>
        /// Dokument do weryfikacji, opcjonalnie z sygnaturą w kodowaniu CAdES lub XAdES
        /// </summary>
        /// <value></value>
        public RemoteDocument SignedDocument { get; set; }
        /// <summary>
        /// Lista dokumentów pierwotnych, które funkcjonują jako pliki podsygnaturowe
        /// </summary>
        /// <value></value>
        public IList<RemoteDocument> OriginalDocuments { get; set; }
        /// <summary>
        /// Dowolny ciąg kontrolny
        /// </summary>
        /// <value></value>
        public string Control { get; set; }
    }
}
