/*
 * JSON-bound description of one certificate to build; ValidationPeriod is in days, and Origin
 * holds the Id of the signing token.
 */
namespace quavirio.vhsm.Setup
{
  public class CertificateDef
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public string Origin { get; set; }
    public string Pin { get; set; }
    public string Subject { get; set; }
    public string SerialNumber { get; set; }
    public int ValidationPeriod { get; set; }

    public KeyDef Key { get; set; }
    public ExtensionsDef Extensions { get; set; }
  }
}
