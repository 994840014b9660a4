using System;
using System.Runtime.InteropServices;

namespace Net.Pkcs11Interop.CP5.LowLevelAPI40.MechanismParams
{
    /// <summary>
    /// Structure providing Modulus and Public exponent of RSA key, protocol
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CK_CP5_AUTH_DATA
    {
        /// <summary>
        /// The lengths are 32-bit here, matching the 4-byte CK_ULONG of the 40 interface.
        /// ModulusLen gives the number of bytes at Modulus.
        /// </summary>
        public uint ModulusLen;
        public IntPtr Modulus;
        public uint PublicExponentLen;
        public IntPtr PublicExponent;
        /// <summary>
        /// A single byte; sequential layout pads the struct after it to pointer alignment.
        /// </summary>
        public byte Protocol;
    };

}
