using System.Collections.Generic;
using quavirio.vhsm;
using quavirio.vhsm.Hsm;

namespace quavirio.vhsm
{
    /// <summary>
    /// Entry point to the PKCS#11 module: creates, finds, lists and deletes tokens by slot or
    /// label.
    /// </summary>
    public interface IVhsm
    {
        /// <summary>
        /// Utworz token
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="label"></param>
        /// <param name="pin"></param>
        /// <param name="sopin"></param>
        /// <returns></returns>
        IToken CreateToken(ulong slot, string label, string pin, string sopin = null);

        /// <summary>
        /// Usun token ze wszystkiemi co jest w nim zawarte (w slocie)
        /// </summary>
        /// <param name="token"></param>
        void DeleteToken(IToken token);

        /// <summary>
        /// Pobierz token na podsatawie jego etykiety (nazwy)
        /// </summary>
        /// <param name="label"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        IToken GetToken(string label, string pin);

        /// <summary>
        /// Pobierz token po jego numerze slotu
        /// </summary>
        /// <param name="num"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        IToken GetToken(ulong num, string pin);

        /// <summary>
        /// Pobierz liste tkenow z ustaionej liczby slotow
        /// </summary>
        /// <param name="limit"></param>
        /// <returns></returns>
        IList<IToken> GetTokens(int limit = 10);

        /// <summary>
        /// Pobierz tokeny (tylk te ktore w szystkiech certyfikatach maja taki certyfikat o hashu)
        /// </summary>
        /// <param name="certHash"></param>
        /// <returns></returns>
        IList<IToken> GetTokensWith(byte[] certHash);

        /// <summary>
        /// Pobierz opis konfiguracji modulu HSM
        /// </summary>
        /// <returns></returns>
        string Configuration();


        /// <summary>
        /// Utwórz instancjê modu³u (csmhsm.dll) z pliku konfiguracyjnego.
        /// </summary>
        /// <param name="pathToCfg"></param>
        /// <returns></returns>
        public static IVhsm GetInstance(string pathToCfg)
        {
            // Static factory that hands off to Hsm.Vhsm, so callers need only the interface and a
            // configuration path.
            return Hsm.Vhsm.GetInstance(pathToCfg);
        }

    }
}
