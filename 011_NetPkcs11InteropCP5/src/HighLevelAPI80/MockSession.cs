using System;
using System.Runtime.InteropServices;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.CP5.HighLevelAPI;
using Net.Pkcs11Interop.CP5.LowLevelAPI80;
using Net.Pkcs11Interop.HighLevelAPI;
using Net.Pkcs11Interop.LowLevelAPI80;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI80
{
    /// <summary>
    /// Session of the 80 interface with the CP5 key initialization/authorization of the vendor module.
    /// The vendor functions are looked up in the module when first used; a module without them
    /// throws EntryPointNotFoundException.
    /// </summary>
    public class MockSession : Net.Pkcs11Interop.HighLevelAPI80.Session, IMockSession
    {
        private const int MAX_HASH_LEN = 1024;
        private readonly string _libraryPath;

        protected internal MockSession(Pkcs11InteropFactories factories, Net.Pkcs11Interop.LowLevelAPI80.Pkcs11Library pkcs11Library, ulong sessionId, string libraryPath)
            : base(factories, pkcs11Library, sessionId)
        {
            _libraryPath = libraryPath;
        }

        /// <summary>
        /// CP5_KeyAuthorizationInit gives the token's request for the key, the signer signs it and
        /// CP5_KeyAuthorization passes the signature back to the token.
        /// </summary>
        public void InitializeOrAuthorizeKey(IMechanism mechnism, IObjectHandle keyHandle, IAuthSigner signer)
        {
            IntPtr lib = NativeLibrary.Load(_libraryPath);
            CP5_KeyAuthorizationInitDelegate authInit = Marshal.GetDelegateForFunctionPointer<CP5_KeyAuthorizationInitDelegate>(NativeLibrary.GetExport(lib, "CP5_KeyAuthorizationInit"));
            CP5_KeyAuthorizationDelegate auth = Marshal.GetDelegateForFunctionPointer<CP5_KeyAuthorizationDelegate>(NativeLibrary.GetExport(lib, "CP5_KeyAuthorization"));

            CK_MECHANISM ckMechanism = (CK_MECHANISM)mechnism.ToMarshalableStructure();
            byte[] hash = new byte[MAX_HASH_LEN];
            ulong hashLen = (ulong)hash.Length;
            ulong rv = authInit(SessionId, ref ckMechanism, keyHandle.ObjectId, hash, ref hashLen);
            if (rv != (ulong)CKR.CKR_OK)
                throw new Pkcs11Exception("CP5_KeyAuthorizationInit", (CKR)rv);
            Array.Resize(ref hash, (int)hashLen);

            byte[] signature = signer.Sign(hash);
            rv = auth(SessionId, signature, (ulong)signature.Length);
            if (rv != (ulong)CKR.CKR_OK)
                throw new Pkcs11Exception("CP5_KeyAuthorization", (CKR)rv);
        }
    }
}
