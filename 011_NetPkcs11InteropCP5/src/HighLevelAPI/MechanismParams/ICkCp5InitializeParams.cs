using System;
using Net.Pkcs11Interop.HighLevelAPI.MechanismParams;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams
{
    /// <summary>
    /// Parameters of CKM_CP5_INITIALIZE: the auth data and the assigned flag.
    /// </summary>
    public interface ICkCp5InitializeParams : IMechanismParams, IDisposable
    {
    }
}
