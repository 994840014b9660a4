using System.Collections.Generic;
using Org.BouncyCastle.X509;

namespace quavirio.vhsm.Browse
{
    /// <summary>
    /// klasa pomocnicza do wyszukiwania urządzeń oraz certyfikatów na nich
    /// </summary>
    public class TokenCertificates
    {
        public IToken Token { get; set; }
        public IEnumerable<X509Certificate> Certificates { get; set; }
    }
}
