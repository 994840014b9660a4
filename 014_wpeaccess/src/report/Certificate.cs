namespace wpe.access.report
{
    /// <summary>
    /// Informacje o certyfikacie duże zwracane w raportach.
    /// </summary>
	public class Certificate
	{
        /// <summary>
        /// Segregowany zestaw pytań wyróżniający podmiot do którego należy certyfikat.
        /// </summary>
        /// <value></value>
		public string subjectDN { get; set; }
        /// <summary>
        /// Segregowany zestaw pytań wyróżniający podmiot, na którego zlecenie produkowany jest certyfikat.
        /// </summary>
        /// <value></value>
		public string issuerDN { get; set; }
        /// <summary>
        /// Identyfikator certyfikatu
        /// </summary>
        /// <value></value>
		public string certId { get; set; }
        /// <summary>
        /// Numer seryjny certyfikatu
        /// </summary>
        /// <value></value>
		public string serial { get; set; }
        /// <summary>
        /// Data ważności od
        /// </summary>
        /// <value></value>
		public string after { get; set; }
        /// <summary>
        /// Data ważności do
        /// </summary>
        /// <value></value>
		public string before { get; set; }
        /// <summary>
        /// Status certyfikatu VALID, NOT_VALID
        /// </summary>
        /// <value></value>
		public string status { get; set; }

        public override string ToString()
        {

            // The "after" value is printed as Not before and "before" as Not after.
            return "\t\tSubject : " + subjectDN +
                "\n\t\tIssuer : " + issuerDN +
                "\n\t\tSerial : " + serial +
                "\n\t\tStatus : " + status +
                "\n\t\tNot before : " + after +
                "\n\t\tNot after : " + before;
        }
    }
}
