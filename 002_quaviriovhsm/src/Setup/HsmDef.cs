namespace quavirio.vhsm.Setup
{
  public class HsmDef
  {
    /// <summary>Konfiguracja identyfikatora lokalizacji tworzonegp certyfikatu</summary>
    public string Id { get; set; }
    /// <summary>Konfiguracja ścieżek lokalizacji</summary>
    public string Path { get; set; }
  }
}
