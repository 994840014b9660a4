/*
 * Key algorithm name and size, which Ceremony maps to KeyType and KeyLen.
 */
namespace quavirio.vhsm.Setup
{
  public class KeyDef
  {
    public string Type { get; set; }
    public int Size { get; set; }
  }
}
