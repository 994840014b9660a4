/*
 * Converts between hex strings and byte arrays and compares arrays element by element.
 */
using System.Linq;

namespace quavirio.vhsm.Util
{
    public class Utils
    {
        /// <summary>
        /// Reads two characters per even index, so the input must have even length; upper- and
        /// lower-case digits are both accepted.
        /// </summary>
        public static byte[] Hex2Array(string hex) =>
            Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => System.Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        /// <summary>
        /// Gives upper-case hex with no separators.
        /// </summary>
        public static string Array2Hex(byte[] array) =>
            System.BitConverter.ToString(array).Replace("-", "")?.ToUpper();

        public static bool ArraysEquals(byte[] a1, byte[] a2) =>
            a1.SequenceEqual(a2);
    }
}
