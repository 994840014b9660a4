namespace wpe.access.types
{
    /// <summary>
    /// Format raportu z walidacji: PDF, HTML lub XML
    /// </summary>
	public enum ReportFormat
	{
		Pdf,
		Html,
		Xml
	}
}
