namespace quavirio.vhsm.Setup
{
  public class ExtensionsDef
  {
    /// <summary>Czy tworzony certyfikat jest certyfikatem issuera</summary>
    public bool IsCa { get; set; }
    /// <summary>
    /// Names joined with '|', matched without regard to case.
    /// </summary>
    public string KeyUsage { get; set; }
    public string ExtendedKeyUsage { get; set; }
    ///<summary>Alternatywna nazwa podmiotu</summary>
    public string SubjectAlternativeName { get; set; }
    /// <summary>
    /// Written as a single URI into the CRL distribution point.
    /// </summary>
    public string CrlDistributionPoint { get; set; }
  }
}
