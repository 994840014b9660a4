using System.Runtime.InteropServices;

namespace Net.Pkcs11Interop.CP5.LowLevelAPI80.MechanismParams
{
    /// <summary>
    /// Parameters of CKM_CP5_INITIALIZE: the RSA auth data followed by the CK_BBOOL assigned flag.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CK_CP5_INITIALIZE_PARAMS
    {
        public CK_CP5_AUTH_DATA AuthData;
        public byte Assigned;
    };

    /// <summary>
    /// Authorization parameter: the number of usages granted.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CK_CP5_AUTH_PARAM
    {
        public ulong AuthCounter;
    };

    /// <summary>
    /// Parameters of CKM_CP5_AUTHORIZE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CK_CP5_AUTHORIZE_PARAMS
    {
        public CK_CP5_AUTH_PARAM AuthParam;
    };
}
