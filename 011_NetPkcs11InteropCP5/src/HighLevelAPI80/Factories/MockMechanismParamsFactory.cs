using Net.Pkcs11Interop.CP5.HighLevelAPI;
using Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams;
using Net.Pkcs11Interop.CP5.HighLevelAPI80.MechanismParams;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI80.Factories
{
    /// <summary>
    /// The standard mechanism params factory of the 80 interface with the CP5 parameters added.
    /// </summary>
    public class MockMechanismParamsFactory : Net.Pkcs11Interop.HighLevelAPI80.Factories.MechanismParamsFactory, IMockMechanismParamsFactory
    {
        public ICkCp5AuthData CreateCkCp5AuthData(byte[] modulus, byte[] pubExponent, byte prot)
        {
            return new CkCp5AuthData(modulus, pubExponent, prot);
        }

        public ICkCp5InitializeParams CreateCkCp5InitializeParams(ICkCp5AuthData authData, bool assigned)
        {
            return new CkCp5InitializeParams(authData, assigned);
        }

        public ICkCp5AuthParam CreateCkCp5AuthParam(ulong authCounter)
        {
            return new CkCp5AuthParam(authCounter);
        }

        public ICkCp5AuthorizeParams CreateCkCp5AuthorizeParams(ICkCp5AuthParam authParam)
        {
            return new CkCp5AuthorizeParams(authParam);
        }
    }
}
