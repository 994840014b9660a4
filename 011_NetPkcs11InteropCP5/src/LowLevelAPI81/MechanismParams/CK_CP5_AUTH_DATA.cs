using System;
using System.Runtime.InteropServices;

namespace Net.Pkcs11Interop.CP5.LowLevelAPI81.MechanismParams
{
    /// <summary>
    /// Structure providing Modulus and Public exponent of RSA key, protocol
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct CK_CP5_AUTH_DATA
    {
        /// <summary>
        /// Pack = 1 removes all padding, so the struct ends right after Protocol: 8+8+8+8+1 = 33
        /// bytes on 64-bit.
        /// </summary>
        public ulong ModulusLen;
        public IntPtr Modulus;
        public ulong PublicExponentLen;
        public IntPtr PublicExponent;
        public byte Protocol;
    };
}
