/*
 * Turns report enum values into the text codes that WpeReport.Reception puts into DataToReport.
 * Any value not listed falls back to the XML format or the simple report type.
 */
using wpe.access.types;

namespace wpe.access.impl
{
    internal class ReportHelper
    {

		public static string text(ReportFormat reportFormat) {
			switch(reportFormat) {
				case ReportFormat.Pdf : return"PDF";
				case ReportFormat.Html : return "HTML";
				case ReportFormat.Xml : return "XML";
				default : return "XML";
			}
		}
		public static string text(ReportType reportType) {
			switch(reportType) {
				case ReportType.Simple : return "simple";
				case ReportType.Detailed : return "detail";
				case ReportType.Etsi : return "etsi";
				case ReportType.Diagnostic : return "diagnostic";
				case ReportType.Custom : return "custom";
				default : return "simple";
			}
		}
	}
}
