namespace wpe.access.report.up7
{
    /// <summary>
    /// Data podpisania/weryfikacji
    /// </summary>
	public class SignatureDate
	{
        /// <summary>
        /// Pobierz/Ustaw Data wyrażona w formacie yyyy-MM-ddTHH:mm:ssZ (Zawsze jako czas UTC)
        /// </summary>
        /// <value></value>
        public string Czas { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Rodzaj drzewa podpisu, neutralny lub uszlachetniony (nie używane WPE, Value = 'Czas' lub 'Czas.Gwarantowany')
        /// </summary>
        /// <value></value>
        public string JakiCzas { get; set; }

        public override string ToString()
        {
            // A null date prints as "(, )", and VerificationResult7 embeds it through string
            // concatenation.
            return "(" + Czas + ", " + JakiCzas + ")";
        }
    }
}
