using System.Collections.Generic;
using wpe.access.types;

namespace wpe.access.report
{
    /// <summary>
    /// Zbiorcze zestawienie raportów walidacji prostej pliku z jednym lub wieloma podpisami elektronicznymi
    /// </summary>
    public class SeriesSimpleReports : RemoteStatus
    {
        /// <summary>
        /// Pobierz/Ustaw identyfikator walidacji 
        /// </summary>
        /// <value></value>
        public string ComplexValidationId { get; set; }
        /// <summary>
        /// Pobierz/Ustaw lista raportów z weryfikacji
        /// </summary>
        /// <value></value>
        public IList<SeriesSimpleReport> Reports { get; set; } = new List<SeriesSimpleReport>();

        public override string ToString()
        {
            // A null Status or Alert is printed as an empty line.
            string info = $"{Status}\n{Alert}\n\n";
            foreach(SeriesSimpleReport report in Reports){
                info += report.ToString() + "\n";
            }
            return info;
        }
    }
}
