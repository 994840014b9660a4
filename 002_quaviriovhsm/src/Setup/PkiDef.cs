/*
 * Root of the JSON configuration: the HSM location and the ordered certificate list.
 */
using System.Collections.Generic;

namespace quavirio.vhsm.Setup
{
  public class PkiDef
  {
    public HsmDef Hsm { get; set; }

    public IList<CertificateDef> Certificates { get; set; }
  }
}
