using wpe.access.types;

namespace wpe.access.report
{
    /// <summary>
    /// Raport z walidacji prostej pliku z jednym lub wieloma podpisami elektronicznymi
    /// </summary>
    public class SeriesSignature
    {
        /// <summary>
        /// Pobierz/Ustaw wynik walidacji podpisu elektronicznego (TOTAL_PASSED | TOTAL_FAILED (Sub)|INDETERMINATE (Sub)
        /// </summary>
        /// <value></value>
        public string ValidationResult { get; set; }
        /// <summary>
        /// Pobierz/Ustaw komentarz do wyniku
        /// </summary>
        /// <value></value>
        public string ValidationComment { get; set; }
        /// <summary>
        /// Pobierz/Ustaw typ Profilu kAdES (BES|EXTENDED|ARCHIVE)
        /// </summary>
        /// <value></value>
        public string SignatureType { get; set; }
        /// <summary>
        /// Pobierz/Ustaw informację o tym, czy dana sygnatura zawiera/nie zawiera też kontrasygnatę
        /// </summary>
        /// <value></value>
        public string CounterSignature { get; set; }
        /// <summary>
        /// Pobierz/Ustaw zakres danych pliku oryginalnego objęty sygnaturą
        /// </summary>
        /// <value></value>
        public string SignatureScope { get; set; }
        
        public string SigningTime { get; set; }
        /// <summary>
        /// Pobierz/Ustaw sposób oszacowania czasu podpisania dokumentu, (NONE, T, C, CT, RT, RC, RCT, LT, LTA)
        /// </summary>
        /// <value></value>
        public string SigningTimeComment { get; set; }
        /// <summary>
        /// Pobierz/Ustaw identyfikator certyfikatu podpisującego
        /// </summary>
        /// <value></value>
        public string SigningCertificate { get; set; }
        /// <summary>
        /// Pobierz/Ustaw identyfikator certyfikatu tj. użytego właściwego do wykonania sygnatury elektronicznej; podpis certyfikacyjny CA/RA.
        /// </summary>
        /// <value></value>
        public string IssuingCertificate { get; set; }
        /// <summary>
        /// Pobierz/Ustaw podmiot, dla którego uczyniono sygnaturę
        /// </summary>
        /// <value></value>
        public string SigningPerson { get; set; }
        /// <summary>
        /// Pobierz/Ustaw statystycznie czas weryfikacji
        /// </summary>
        /// <value></value>
        public string ValidationTime { get; set; }
        /// <summary>
        /// Pobierz/Ustaw status walidacji (OK | NOK | EMPTY)
        /// </summary>
        /// <value></value>
        public string ValidationStatus { get; set;} = "EMPTY";

        public override string ToString()
        {
            // SigningCertificate, IssuingCertificate and ValidationStatus are not all that
            // ToString prints, and ValidationStatus defaults to EMPTY until it is deserialized.
            return "Wynik walidacji:  " + ValidationResult +
                "\nKomentarz:        " + ValidationComment +
                "\nTyp sygnatury:    " + SignatureType +
                "\nKontrasygnata:    " + CounterSignature +
                "\nZakres sygnatury: " + SignatureScope +
                "\nCzas podpisania:  " + SigningTime +
                "\nRodzaj czasu:     " + SigningTimeComment +
                "\nCertyfikat sygnatariusza: " + SigningCertificate +
                "\nCertyfikat wydawcy: " + IssuingCertificate +
                "\nOsoba podpisująca: " + SigningPerson +
                "\nCzas weryfikacji:  " + ValidationTime;
        }

    }
}
