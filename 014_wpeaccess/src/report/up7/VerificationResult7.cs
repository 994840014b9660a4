using System.Collections.Generic;

namespace wpe.access.report.up7
{
    /// <summary>
    /// Wynik weryfikacji podpisu typu podpisu (XAdES/CAdES) - Informacje o tej właściwości dostępne są listowane po uatywnieniu funkcjonalności
    /// </summary>
	public class VerificationResult7
	{
        /// <summary>
        /// Pobierz/Ustaw: Valid, Invalid, Indefinite
        /// </summary>
        /// <value></value>
		public string Wynik { get; set; }
        /// <summary>
        /// Pobierz/Ustaw: Całkowita prawidłowość sygnatury.,Sygnatura nieprawidłowa.,Nie można było wyciągnąć jednoznacznych wniosków na temat poprawności.
        /// </summary>
        /// <value></value>
		public string PrzyjaznyWynik { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Szczegółowy opis wyniku weryfikacji
        /// </summary>
        /// <value></value>
		public string Opis { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Typ sygnatury (Kontrasygnata, Znacznik czasu, Znacznik czasu archiwalny lub jeżeli null sygnatura)
        /// </summary>
        /// <value></value>
		public string Typ { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Wskazuje jakiej części dotyczyła weryfikacja, czyli co podpisano, informacja na podstawie właściwości EXTENDED_2.X przesyłanej do WPE (nie używane)
        /// </summary>
        /// <value></value>
		public IList<SignatureReference> Zakres { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Data podpisania, informacje o CzasWeryfikacji
        /// </summary>
        /// <value></value>
		public SignatureDate CzasPodpisu { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Informacje o czasie weryfikacji poszczególnych elementów weryfikowanego dokumentu w formacie yyyy-MM-ddTHH:mm:ssZ (Zawsze jako czas UTC)
        /// </summary>
        /// <value></value>
		public string CzasWeryfikacji { get; set; }
        /// <summary>
        /// Pobierz/Ustaw informację o podmiocie, którego dotyczy weryfikacja Sygnatariusz weryfikowanego podpisu, jeżeli nie dostępne to pusty ciąg znaków(nie używane WPE)
        /// </summary>
        /// <value></value>
		public string Sygnatariusz { get; set; }
        
        public override string ToString()
        {
            string info =  "\tWynik : " + Wynik + "\n" +
            "\tPrzyjaznyWynik : " + PrzyjaznyWynik + "\n" +
            "\tOpis : " + Opis + "\n" +
            "\tTyp : " + Typ + "\n" +
            "\tZakres:\n";
            // Zakres has no default value, so a null list is skipped here.
            if (Zakres != null)
            foreach (SignatureReference sigRef in Zakres)
            {
                info += "\t\t" + sigRef + "\n";
            }
            info += "\tCzas podpisu : " + CzasPodpisu + "\n" +
            "\tCzas weryfikacji : " + CzasWeryfikacji + "\n" +
            "\tSygnatariusz : " + Sygnatariusz + "\n";
            return info;
        }


    }
}
