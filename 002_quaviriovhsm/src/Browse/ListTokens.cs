/*
 * Collects the certificates held by each token that the virtual HSM returns, and renders those
 * token and certificate pairs as text. GetTokensWithCertificates passes limit to IVhsm.GetTokens
 * and then asks every returned token for all of its certificates before returning. The result is
 * therefore a finished collection, not a lazy sequence. PrintTokenCertificates takes that output,
 * or any other sequence of pairs, and needs no instance.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Org.BouncyCastle.X509;

namespace quavirio.vhsm.Browse
{
    /// <summary>
    /// Przegląda tokeny w poszukiwaniu certyfikatów
    /// </summary>
    public class ListTokens
    {
        private IVhsm _vhsm;

        public ListTokens(IVhsm vhsm)
        {
            this._vhsm = vhsm;
        }
        /// <summary> Przebiega certyfikaty na tokenach</summary>
        /// <param name="limit"> limit wyszukiwań</param>
        /// <returns>kolekcja tokenów z ich certyfikatami</returns>
        public IEnumerable<TokenCertificates> GetTokensWithCertificates(int limit = 10)
        {
            Collection<TokenCertificates> tokenCertificates = new Collection<TokenCertificates>();
            IList<IToken> tokens = _vhsm.GetTokens(limit);
            foreach (var t in tokens)
            {
                // Each token is queried in turn, so one token that fails to list its certificates
                // stops the whole collection.
                IList<X509Certificate> certs = t.GetAllCertificates();
                TokenCertificates tc = new TokenCertificates()
                {
                    Token = t,
                    Certificates = certs
                };
                tokenCertificates.Add(tc);
            }
            return tokenCertificates;
        }

        /// <summary> Wyświetla listy </summary>
        /// <param name="tcs">toAccept="List"</param>
        /// <returns>toResult="string"</returns>
        public static string PrintTokenCertificates(IEnumerable<TokenCertificates> tcs)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (TokenCertificates tc in tcs)
            {
                // Each token gives a header line "slot, label" followed by an empty line, then one
                // tab-indented line per certificate subject, e.g. "3, CA\n\n\t--CN=Root\n"; an
                // empty input yields an empty string.
                stringBuilder.Append(tc.Token.Slot).Append(", ").Append(tc.Token.Label).Append("\n\n");
                foreach (X509Certificate cert in tc.Certificates)
                {
                    stringBuilder.Append("\t--").Append(cert.SubjectDN).Append("\n");
                }
            }
            return stringBuilder.ToString();
        }
    }
}
