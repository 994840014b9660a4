using System.Collections.Generic;
using wpe.access.impl;

namespace wpe.access.report
{
    /// <summary>
    /// Podpis elektroniczny w raporcie
    /// </summary>
	public class Signature
	{
        /// <summary>
        /// Identyfikator sygnatury
        /// </summary>
        /// <value></value>
		public string signatureId { get; set; }
        /// <summary>
        /// Hasz podpisanego oryginalnego pliku
        /// </summary>
        /// <value></value>
		public DocumentHash orgDocHash { get; set; }
        /// <summary>
        /// Format podpisu, podawany w formie QES_#, do #={0,1,2,3,4}
        /// </summary>
        /// <value></value>
		public string signatureFormat { get; set; }
        /// <summary>
        /// Właściwości kwalifikowane podpisu wg ETSI TS 119 615
        /// </summary>
        /// <value></value>
		public string qualification { get; set; }
        /// <summary>
        /// Zakres podpisania dokumentu (Jak komponowana jest Symbol sekwencja odwołań podsygnaturowych, #1\r\n|E\[#1\]|O\[#1\]\r\n, [#1 sygnowany dane\r\n , E encapsulating, O Oryginalne dane], stronami (http.. elementy zewnętrzne XAdES i CAdES) oddzielanymi przecinkiem
        /// </summary>
        /// <value></value>
		public string scope { get; set; }
        /// <summary>
        /// Stan podpisu (TOTAL_FAILED | TOTAL_PASSED | INDETERMINATE)
        /// </summary>
        /// <value></value>
		public string indication { get; set; }
        /// <summary>
        /// Dotyczy tylko indication=INDETERMINATE, OUT_OF_BOUNDS_NO_POE | REVOKED Certyfikat wygasł lub jest unieważniony | EXPIRED | UNDETERMINED_REVOCATION_FRESHNESS | NOT_YET_VALID | INDETERMINATE | HASH_FAILURE Obliczony skrót nie zgadza się z zawartym w sygnaturze | SIG_CRYPTO_FAILURE Sygnatura nie zgadza się
        /// </summary>
        /// <value></value>
		public string subIndication { get; set; }
        /// <summary>
        /// Komunikaty o błędach
        /// </summary>
        /// <value></value>
		public IList<string> errors { get; set; }
        /// <summary>
        /// Komunikaty o ostrzeżeniach
        /// </summary>
        /// <value></value>
		public IList<string> warnings { get; set; }
        /// <summary>
        /// Komunikaty informacyjne
        /// </summary>
        /// <value></value>
		public IList<string> infos { get; set; }
        /// <summary>
        /// Raporty dotyczące certyfikatów (ścieżka certyfikacji)
        /// </summary>
        /// <value></value>
		public IList<Certificate> certificates { get; set; }
        /// <summary>
        /// PZ
        /// </summary>
        /// <value></value>
		public string pz { get; set; }
        /// <summary>
        /// Czas sygnatury
        /// </summary>
        /// <value></value>
		public string bestSignatureTime { get; set; }
        /// <summary>
        /// Czas podpisania
        /// </summary>
        /// <value></value>
		public string signingTime { get; set; }
        /// <summary>
        /// Czas weryfikacji
        /// </summary>
        /// <value></value>
		public string validationTime { get; set; }
        /// <summary>
        /// Lista znaków czasowych
        /// </summary>
        /// <value></value>
		public IList<Timestamp> timestamps { get; set; }

        /// <summary>
        /// The lists are created up front so ToString can loop over them without null checks when
        /// the JSON leaves them out.
        /// </summary>
        public Signature()
        {
            errors = new List<string>();
            warnings = new List<string>();
            infos = new List<string>();
            certificates = new List<Certificate>();
            timestamps = new List<Timestamp>();
        }
        public override string ToString()
        {
            string info = "\tSignature format: " + signatureFormat + "\n" +
                "\tQualification: " + qualification + "\n" +
                "\tScope: " + scope + "\n" +
                "\tOriginal file: \n" + orgDocHash?.ToString() + "\n" +
                "\tIndication: " + indication + "\n" + (subIndication != null ? "\tSubindication: " + subIndication + "\n" : "");
            foreach (string error in errors)
            {
                info += "\tError: " + error + "\n";
            }
            foreach (string warn in warnings)
            {
                info += "\tWarning: " + warn + "\n";
            }
            foreach (string inf in infos)
            {
                info += "\tInfo: " + inf + "\n";
            }
            int c = 0;
            foreach (Certificate cert in certificates)
            {
                // Certificates are numbered from 0 here, while other reports number their items
                // from 1.
                info += "\tCertificate " + (c++) + ": \n" + cert.ToString() + "\n";
            }
            if (pz != null){
                info += "\tPZ : " + pz + "\n";
            }
            info += "\tBest Signature Time: " + bestSignatureTime + "\n" +
                    "\tSigning time: " + signingTime + "\n" +
                    "\tVerification time: " + validationTime + "\n";
            c = 0;
            foreach (Timestamp timestamp in timestamps) {
                // Timestamps are also numbered from 0.
                info += "\tProduction time: " + (c++) + ": \n" + timestamp.ToString() + "\n";
            }
            return info;

        }

	}

}
