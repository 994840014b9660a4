using System.Runtime.InteropServices;
using Net.Pkcs11Interop.LowLevelAPI41;

namespace Net.Pkcs11Interop.CP5.LowLevelAPI41
{
    /// <summary>
    /// Definition of native function CP5_KeyAuthorization
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint CP5_KeyAuthorizationDelegate(uint session, byte[] initSig, uint initSigLen);

    /// <summary>
    /// Definition of native function CP5_KeyAuthorizationInit
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint CP5_KeyAuthorizationInitDelegate(uint session, ref CK_MECHANISM ckMechanism, uint keyHandle, byte[] hash, ref uint hashLen);

    // C_InteractiveLogin

    /// <summary>
    /// Definition of native function C_InteractiveLogin
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint C_InteractiveLoginDelegate(uint session);

    // C_GetUnmanagedStructSizeList

    /// <summary>
    /// Definition of native function CP5_GetUnmanagedStructSizeList
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint C_GetUnmanagedStructSizeListDelegate(uint[] sizeList, ref uint count);

    // C_EjectToken

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate uint C_EjectTokenDelegate(uint slotId);
}
