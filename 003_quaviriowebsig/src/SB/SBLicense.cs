/*
 * Holds the runtime license string that is assigned to each SecureBlackbox component; the two
 * helpers create a fresh PDF or XAdES signer and return the RuntimeLicense it reports.
 */
using nsoftware.SecureBlackbox;

namespace quavirio.websig.SB
{
  public class SBLicense
  {
    public static readonly string TheLicense = "YOUR_SECUREBLACKBOX_RUNTIME_LICENSE";

    public static string GetPdfSignerLicense()
    {
      Pdfsigner pdf = new Pdfsigner();
      return pdf.RuntimeLicense;
    }

    public static string GetXmlSignerLicense()
    {
      Xadessigner xml = new Xadessigner();
      return xml.RuntimeLicense;
    }
  }
}
