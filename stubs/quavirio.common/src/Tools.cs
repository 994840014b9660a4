// Stands in for quavirio.common.Tools from the house library quavirio.common (not to be had):
// the base16 conversions 003 (PadesToBeSigned, XadesToBeSigned) uses for the signer's to-be-signed data
// and the signature value. Only the members those callers use.
using System;

namespace quavirio.common
{
    public static class Tools
    {
        /// <summary>
        /// Tekst szesnastkowy (dowolna wielkość liter) na bajty
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            return Convert.FromHexString(hex);
        }

        /// <summary>
        /// Bajty na tekst szesnastkowy (wielkie litery)
        /// </summary>
        public static string ToHex(byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }
    }
}
