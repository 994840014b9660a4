// Stands in for nsoftware.SecureBlackbox.CertificateList from the commercial library SecureBlackbox (not to
// be had): a list of certificates (003 CertificateVerification, Pades/XadesToBeSigned). Only Add and
// enumeration are used.
using System.Collections.Generic;

namespace nsoftware.SecureBlackbox
{
    public class CertificateList : List<Certificate>
    {
    }
}
