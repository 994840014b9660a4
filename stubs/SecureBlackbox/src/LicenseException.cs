// Stands in for the licence failure of the commercial library nsoftware.SecureBlackbox (not to be had).
// Its runtime licence check stays in force: this stand-in holds no key checker that any key could pass,
// so every licensed operation (Pdfsigner/Xadessigner.SignExternal, Certificatevalidator.Validate,
// Dcauth.ProcessRequest) is refused with this exception. 003 and 013 catch it as a plain Exception.
using System;

namespace nsoftware.SecureBlackbox
{
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }

    internal static class Licensing
    {
        /// <summary>
        /// Refuses the operation: no runtime licence key is accepted, whatever RuntimeLicense holds.
        /// </summary>
        internal static void Refuse(string component, string runtimeLicense)
        {
            throw new LicenseException(
                $"{component}: no valid SecureBlackbox runtime licence (RuntimeLicense {(string.IsNullOrEmpty(runtimeLicense) ? "not set" : "rejected")}); the operation is refused.");
        }
    }
}
