using Net.Pkcs11Interop.HighLevelAPI.MechanismParams;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams
{
    /// <summary>
    /// Usage counter granted by an authorization (CKA_UTI_CC_AUTH_COUNTER).
    /// </summary>
    public interface ICkCp5AuthParam : IMechanismParams
    {
    }
}
