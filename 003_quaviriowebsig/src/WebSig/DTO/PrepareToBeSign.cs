using quavirio.common;
using System.Collections.Generic;

namespace quavirio.websig.WebSig.DTO
{
  /**
   * JSON DTO dla przygotwania paczki do podpisu
   */
  public class PrepareToBeSign
  {
    /// <summary>
    /// CallPrepareForSign sends a one-element list here.
    /// </summary>
    public IList<RemoteDocument> Documents { get; set; }

    public SignatureProfile? SignatureProfile { get; set; }

    public PrepareToBeSign()
    { }
  }
}
