/*
 * Seals configuration contract: the list of seals, plus a lookup of a seal's token and certificate
 * by selector.
 */
using quavirio.vhsm;
using seal.QSealDto.Types;
using Org.BouncyCastle.X509;

namespace seal.QSealRole.Config;


public interface ISealsConfig
{
    bool FindSeal(TokenSelector selector, out IToken token, out X509Certificate cert);
    
    IList<Seal> Seals { get; }
}
