/*
 * Joins URL segments with exactly one slash between each pair, trimming any slashes at the join.
 */
using System;
using System.Linq;

namespace BELLAREN.Infrastructure.Http
{
    public static class UrlCombine
    {
        public static string Combine(string baseUrl, string relativeUrl)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            // A blank segment returns the base untouched, including any trailing slash it has.
            if (string.IsNullOrWhiteSpace(relativeUrl))
            {
                return baseUrl;
            }

            // All trailing and leading slashes are trimmed at the join, so "a//" and "/b" give
            // "a/b".
            baseUrl = baseUrl.TrimEnd('/');

            relativeUrl = relativeUrl.TrimStart('/');

            return baseUrl + "/" + relativeUrl;
        }


        public static string Combine(string baseUrl, params string[] relativePaths)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                throw new ArgumentNullException(nameof(baseUrl));
            }

            if (relativePaths.Length == 0)
            {
                return baseUrl;
            }

            // Recursion: folds the first path into the base, then handles the rest; blank segments
            // are skipped, so "a", "", "b" gives "a/b".
            return Combine(Combine(baseUrl, relativePaths[0]), relativePaths.Skip(1).ToArray());
        }
    }
}
