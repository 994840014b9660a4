using System;
using Net.Pkcs11Interop.HighLevelAPI.MechanismParams;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams
{
    /// <summary>
    /// Modulus and public exponent of the RSA authentication key with the protocol byte (CK_CP5_AUTH_DATA).
    /// Holds unmanaged copies of the key bytes, freed on Dispose.
    /// </summary>
    public interface ICkCp5AuthData : IMechanismParams, IDisposable
    {
    }
}
