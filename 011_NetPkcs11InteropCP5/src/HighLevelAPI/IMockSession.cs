using Net.Pkcs11Interop.HighLevelAPI;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI
{
    /// <summary>
    /// Interface Mock Session to use the simulating the functions of a cryptoki session via ParsecMock
    /// </summary>
    public interface IMockSession : ISession
    {
        /// <summary>
        /// The signer signs the token's request with RSA, so it must hold the key whose public part
        /// was given at initialization.
        /// </summary>
        void InitializeOrAuthorizeKey(IMechanism mechnism, IObjectHandle keyHandle, IAuthSigner signer);
    }
}
