using Net.Pkcs11Interop.HighLevelAPI.MechanismParams;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams
{
    /// <summary>
    /// Parameters of CKM_CP5_AUTHORIZE, carrying the auth param.
    /// </summary>
    public interface ICkCp5AuthorizeParams : IMechanismParams
    {
    }
}
