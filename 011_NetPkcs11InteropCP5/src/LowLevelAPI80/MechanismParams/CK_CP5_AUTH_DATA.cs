using System;
using System.Runtime.InteropServices;

namespace Net.Pkcs11Interop.CP5.LowLevelAPI80.MechanismParams
{
    /// <summary>
    /// Structure providing Modulus and Public exponent of RSA key, protocol
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CK_CP5_AUTH_DATA
    {
        /// <summary>
        /// The 64-bit CK_ULONG lengths of the 80 interface go with pointer-sized fields, so with
        /// default packing no padding falls between fields.
        /// </summary>
        public ulong ModulusLen;
        public IntPtr Modulus;
        public ulong PublicExponentLen;
        public IntPtr PublicExponent;
        /// <summary>
        /// Default packing pads after this byte, so the struct size differs from the Pack = 1
        /// layout of the 81 variant.
        /// </summary>
        public byte Protocol;
    };
    
}
