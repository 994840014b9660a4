using Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams;
using Net.Pkcs11Interop.HighLevelAPI.Factories;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI
{
    /// <summary>
    /// Factory for creating generic 'mechanism params' with different types of data based on categories for different levels of the Cryptographic interface.
    /// </summary>
    public interface IMockMechanismParamsFactory : IMechanismParamsFactory
    {
        /// <summary>
        /// Modulus and public exponent are raw RSA key bytes; prot fills the single-byte Protocol
        /// field of CK_CP5_AUTH_DATA.
        /// </summary>
        ICkCp5AuthData CreateCkCp5AuthData(byte[] modulus, byte[] pubExponent, byte prot);

        /// <summary>
        /// Parameters for CKM_CP5_INITIALIZE, wrapping the RSA auth data.
        /// </summary>
        ICkCp5InitializeParams CreateCkCp5InitializeParams(ICkCp5AuthData authData, bool assigned);

        ICkCp5AuthParam CreateCkCp5AuthParam(ulong authCounter);

        /// <summary>
        /// Parameters for CKM_CP5_AUTHORIZE, carrying the usage counter.
        /// </summary>
        ICkCp5AuthorizeParams CreateCkCp5AuthorizeParams(ICkCp5AuthParam authParam);
    }
}
