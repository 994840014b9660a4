namespace wpe.access.report.up7
{
    /// <summary>
    /// Referencja podpisu, Wskazuje na zakres podpisania dokumentu.
    /// </summary>
	public class SignatureReference
	{
        /// <summary>
        /// Pobierz/Ustaw Sposób odwołania do podpisanego fragmentu, np. "$#1$.XPath=/*" (Value = 'Noextenstion' → $#[suma kontola]$)
        /// </summary>
        /// <value></value>
		public string Scope { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Wskazuje, czy podpis dotyczy całego zestawu dokumentów przekazanych (true) czy tylko sygnowanego dokumentu (false)
        /// </summary>
        /// <value></value>
		public bool Present { get; set; }
        /// <summary>
        /// Pobierz/Ustaw Nazwa podpisanego zasobu, np. "#1" (jeżeli nie znaleziono, to null/Value = Niepowodzenie? Prawdopodobnie zła suma kontrolna)
        /// </summary>
        /// <value></value>
		public string Name { get; set; }

        public override string ToString()
        {
            // Present is printed as True or False.
            return string.Format("({0}, {1}, {2})", Scope, Present, Name);
        }
	}
}
