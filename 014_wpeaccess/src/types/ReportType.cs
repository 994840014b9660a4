namespace wpe.access.types
{
    /// <summary>
    /// Typ raportu z walidacji: prosty, szczegółowy, ETSI, diagnostyczny lub niestandardowy
    /// </summary>
	public enum ReportType
	{
		Simple,
		Detailed,
		Etsi,
		Diagnostic,
		Custom
	}
}
