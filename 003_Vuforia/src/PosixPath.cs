/*
 * Joins path parts with single forward slashes, whatever the platform's separator.
 */
using System;
using System.Linq;

namespace Vuforia
{
    static class PosixPath
    {
        /// <summary>
        /// A null part throws InvalidPathException. Leading slashes are removed from every part but
        /// the first, and trailing slashes from all, before joining with '/'. E.g. ("/a/", "/b",
        /// "c/") gives "/a/b/c". An all-slash part becomes empty, so ("a", "/", "b") gives "a//b".
        /// </summary>
        public static string Join(params string[] subPaths)
        {
            if (subPaths.Any(p => p == null))
            {
                throw new InvalidPathException("Subpath cannot be null.");
            }
            subPaths = subPaths.Select((s, index) => (index > 0) ? TrimLeadingSlashes(s) : s).ToArray();
            subPaths = subPaths.Select(TrimTrailingSlashes).ToArray();
            return string.Join("/",subPaths);
        }

        static string TrimLeadingSlashes(string subPath)
        {
            for (var idx = 0; idx < subPath.Length; ++idx)
            {
                if (subPath[idx] != '/')
                {
                    return subPath.Substring(idx, subPath.Length - idx);
                }
            }
            return string.Empty;
        }

        static string TrimTrailingSlashes(string subPath)
        {
            for (var idx = subPath.Length - 1; idx >= 0; --idx)
            {
                if (subPath[idx] != '/')
                {
                    return subPath.Substring(0, idx + 1);
                }
            }
            return string.Empty;
        }

        internal class InvalidPathException : Exception
        {
            public InvalidPathException(string message)
                : base(message)
            {
            }
        }
    }
}
