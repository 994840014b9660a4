/*
 * Status, alert and timeout fields shared by the response DTOs; ToString puts them on one line and
 * writes nulls as empty text.
 */
namespace quavirio.websig.WebSig.DTO
{
  public class RemoteStatus
  {
    public string? Status { get; set; }

    public string? Alert { get; set; }

    public int Timeout { get; set; }

    public override string ToString()
    {
      return "Status : " + Status + " | Alert : " + Alert + " | Timeout : " + Timeout.ToString();
    }
  }
}
