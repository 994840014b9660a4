using System;

namespace Net.Pkcs11Interop.CP5.Common
{
    /// <summary>
    /// Vendor attribute codes, all in the 0x80D0xxxx block; the 0x80000000 bit is the PKCS#11
    /// vendor-defined range. Values are sent as-is to the native module, so they must not be
    /// renumbered.
    /// </summary>
    public enum CKA_CP5 : uint
    {
        /// <summary>
        /// Arbitrary data set by the user.
        /// </summary>
        CKA_UTI_CUSTOM_DATA = 0x80D00001,
        /// <summary>
        /// An integer number that equals to the number of channel that have authorized a key. A channel may not be authorized more than once.
        /// </summary>
        CKA_UTI_CC_ASSIGNED = 0x80D00002,
        /// <summary>
        /// A Boolean value representing whether an object should be initialized using the Cryptographic Binding or authorized to enable osage. False to authorize. True to intialize. 
        /// </summary>
        CKA_UTI_CC_KRAD = 0x80D00003,
        /// <summary>
        /// An integer number that identifies the current number of usages allowed for a key object having been authorized in CC mode.
        /// </summary>
        CKA_UTI_CC_AUTH_COUNTER = 0x80D00004
    }

    /// <summary>
    /// Vendor mechanism codes in the PKCS#11 vendor-defined range; they must match the native
    /// module exactly, and the three values are consecutive.
    /// </summary>
    public enum CKM_CP5 : uint
    {
        /// <summary>
        /// Initialize CC.
        /// </summary>
        CKM_CP5_INITIALIZE = 0x8000C951,
        /// <summary>
        /// Authorize a key to use it.
        /// </summary>
        CKM_CP5_AUTHORIZE = 0x8000C952,
        /// <summary>
        /// Change authentication data based on the stored old authentication data and provided new data.
        /// </summary>
        CKM_CP5_CHANGEAUTHDATA = 0x8000C953
    }
}
