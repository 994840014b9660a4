/*
 * Converts between report format names and ReportFormat. Parsing ignores case and falls back to
 * Xml. ReportFormatExtension gives a lowercase file extension, or "raw" for unlisted values.
 */
namespace wpe.access.types
{
	public static class TypesHelper
	{
		public static ReportFormat ToReportFormat(string format) {
			switch (format.ToLower()) {
				case "pdf" : return ReportFormat.Pdf;
				case "html" : return ReportFormat.Html;
				case "xml" : return ReportFormat.Xml;
				default : return ReportFormat.Xml;
			}
		}
        public static string ReportFormatExtension(ReportFormat format) {
			switch (format.ToString()) {
				case "Pdf" : return "pdf";
				case "Html" : return "html";
				case "Xml" : return "xml";
				default : return "raw";
			}
		}
	}


}
