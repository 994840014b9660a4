using System;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.CP5.HighLevelAPI.MechanismParams;
using Net.Pkcs11Interop.CP5.LowLevelAPI80.MechanismParams;

namespace Net.Pkcs11Interop.CP5.HighLevelAPI80.MechanismParams
{
    /// <summary>
    /// CK_CP5_AUTH_DATA for the 80 interface; modulus and exponent are copied to unmanaged memory.
    /// </summary>
    public class CkCp5AuthData : ICkCp5AuthData
    {
        private CK_CP5_AUTH_DATA _lowLevelStruct;
        private bool _disposed = false;

        public CkCp5AuthData(byte[] modulus, byte[] pubExponent, byte prot)
        {
            _lowLevelStruct.ModulusLen = (ulong)modulus.Length;
            _lowLevelStruct.Modulus = UnmanagedMemory.Allocate(modulus.Length);
            UnmanagedMemory.Write(_lowLevelStruct.Modulus, modulus);
            _lowLevelStruct.PublicExponentLen = (ulong)pubExponent.Length;
            _lowLevelStruct.PublicExponent = UnmanagedMemory.Allocate(pubExponent.Length);
            UnmanagedMemory.Write(_lowLevelStruct.PublicExponent, pubExponent);
            _lowLevelStruct.Protocol = prot;
        }

        public object ToMarshalableStructure()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().FullName);
            return _lowLevelStruct;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                UnmanagedMemory.Free(ref _lowLevelStruct.Modulus);
                UnmanagedMemory.Free(ref _lowLevelStruct.PublicExponent);
                _disposed = true;
            }
        }
    }

    /// <summary>
    /// CK_CP5_INITIALIZE_PARAMS for the 80 interface; disposes the auth data with itself.
    /// </summary>
    public class CkCp5InitializeParams : ICkCp5InitializeParams
    {
        private ICkCp5AuthData _authData;
        private bool _assigned;

        public CkCp5InitializeParams(ICkCp5AuthData authData, bool assigned)
        {
            _authData = authData ?? throw new ArgumentNullException(nameof(authData));
            _assigned = assigned;
        }

        public object ToMarshalableStructure()
        {
            return new CK_CP5_INITIALIZE_PARAMS
            {
                AuthData = (CK_CP5_AUTH_DATA)_authData.ToMarshalableStructure(),
                Assigned = _assigned ? (byte)1 : (byte)0
            };
        }

        public void Dispose()
        {
            _authData.Dispose();
        }
    }

    public class CkCp5AuthParam : ICkCp5AuthParam
    {
        private ulong _authCounter;

        public CkCp5AuthParam(ulong authCounter)
        {
            _authCounter = authCounter;
        }

        public object ToMarshalableStructure()
        {
            return new CK_CP5_AUTH_PARAM { AuthCounter = _authCounter };
        }

        public void Dispose()
        {
        }
    }

    public class CkCp5AuthorizeParams : ICkCp5AuthorizeParams
    {
        private ICkCp5AuthParam _authParam;

        public CkCp5AuthorizeParams(ICkCp5AuthParam authParam)
        {
            _authParam = authParam ?? throw new ArgumentNullException(nameof(authParam));
        }

        public object ToMarshalableStructure()
        {
            return new CK_CP5_AUTHORIZE_PARAMS { AuthParam = (CK_CP5_AUTH_PARAM)_authParam.ToMarshalableStructure() };
        }

        public void Dispose()
        {
        }
    }
}
