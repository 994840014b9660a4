using Net.Pkcs11Interop.HighLevelAPI.Factories;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI
{
    /// <summary>
    /// Interface for "ordinary" asymmetric crypto methods for authenticating via RSA, not intended for use outside of CP5 mock token.
    /// </summary>
    public interface IAuthSigner
    {
        /// <summary>
        /// To perform RSA signature algorithm. Intended for signing the user's request.
        /// </summary>
        /// <param name="hash">Data to be signed</param>
        /// <returns>The signature</returns>
        public byte[] Sign(byte[] hash);
        /// <summary>
        /// To verify a signature for RSA signature algorithm. Intended for verirfying the tokens request.
        /// </summary>
        /// <param name="signature">Signature to be verified (PSS)</param>
        /// <param name="original">Data that has been signed</param>
        /// <returns>true if signature verified</returns>
        public bool Verify(byte[] signature, byte[] original);
    }
}
