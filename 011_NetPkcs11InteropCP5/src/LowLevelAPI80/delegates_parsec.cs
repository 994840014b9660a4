using System.Runtime.InteropServices;
using Net.Pkcs11Interop.LowLevelAPI80;

namespace Net.Pkcs11Interop.CP5.LowLevelAPI80
{
    /// <summary>
    /// Definition of native function CP5_KeyAuthorization
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate ulong CP5_KeyAuthorizationDelegate(ulong session, byte[] initSig, ulong initSigLen);

    /// <summary>
    /// Definition of native function CP5_KeyAuthorizationInit
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate ulong CP5_KeyAuthorizationInitDelegate(ulong session, ref CK_MECHANISM ckMechanism, ulong keyHandle, byte[] hash, ref ulong hashLen);

    // C_InteractiveLogin

    /// <summary>
    /// Definition of native function C_InteractiveLogin
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate ulong C_InteractiveLoginDelegate(ulong session);

    // C_GetUnmanagedStructSizeList

    /// <summary>
    /// Definition of native function CP5_GetUnmanagedStructSizeList
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate ulong C_GetUnmanagedStructSizeListDelegate(ulong[] sizeList, ref ulong count);

    // C_EjectToken

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate ulong C_EjectTokenDelegate(ulong slotId);
}
