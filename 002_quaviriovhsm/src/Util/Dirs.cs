/*
 * Path helpers that first rewrite every separator to the platform's own and then call the matching
 * System.IO.Path method. Paths written with either slash therefore resolve the same way on Windows
 * and on Unix.
 */
using System.IO;

namespace quavirio.vhsm.Util
{
    public class Dirs
    {


        /// <summary>
        /// Rewrites the elements of the given array in place; for example, "cfg\\hsm.cfg" becomes
        /// "cfg/hsm.cfg" where the separator is a forward slash.
        /// </summary>
        private static string[] PathNormalize(params string[] path)
        {
            char ws = Path.DirectorySeparatorChar;
            char os = Path.AltDirectorySeparatorChar;

            for (int i = 0; i < path.Length; i++)
            {
                if ('/' == Path.DirectorySeparatorChar)
                {
                    path[i] = path[i].Replace('\\', Path.DirectorySeparatorChar);
                }
                else if ('\\' == Path.DirectorySeparatorChar)
                {
                    path[i] = path[i].Replace('/', Path.DirectorySeparatorChar);
                }
                else
                {
                    // Reached only on a platform whose separator is neither kind of slash.
                    throw new System.SystemException("Nieznany separator ścieżki : " + Path.DirectorySeparatorChar);
                }
            }
            return (path);
        }

        public static string Combine(params string[] paths)
        {
            return (Path.Combine(PathNormalize(paths)));
        }


        public static string GetFullPath(string path)
        {
            return (Path.GetFullPath(Path.Combine(PathNormalize(path))));
        }

        public static string GetDirectoryName(string path)
        {
            return (Path.GetDirectoryName(Path.Combine(PathNormalize(path))));
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            return (Path.GetFileNameWithoutExtension(Path.Combine(PathNormalize(path))));
        }

        public static string GetLastPartDirectory(string path)
        {
            // Trailing separators are trimmed first, so "/opt/hsm/" yields "hsm" rather than an
            // empty name.
            return (Path.GetFileName(Path.Combine(PathNormalize(path)).TrimEnd(Path.DirectorySeparatorChar)));
        }
    }
}
