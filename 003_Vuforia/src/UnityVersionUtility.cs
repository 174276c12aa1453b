/*
 * Compares Unity version strings by their leading numeric part, such as the running editor's
 * version against a reference. Both strings are cut down by a regular expression and parsed as
 * System.Version. A parse failure returns false and sets validResult to false. This lets callers
 * of VersionGreaterOrEqualThan tell a failed parse from a lower version.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Vuforia
{
    internal static class UnityVersionUtility
    {
        internal static bool CurrentUnityVersionGreaterOrEqualThan(string referenceVersion)
        {
            bool validResult;
            // validResult is discarded here, so an unparsable version reads as simply not greater
            // or equal.
            return VersionGreaterOrEqualThan(UnityEngine.Application.unityVersion, referenceVersion, out validResult);
        }

        internal static bool VersionGreaterOrEqualThan(string version, string referenceVersion, out bool validResult)
        {
            return CompareVersions(version, referenceVersion, 
                (Version ver, Version refVer) => ver >= refVer, 
                out validResult);
        }

        private static bool CompareVersions(string v1, string v2, Func<Version, Version, bool> comparer, out bool validResult)
        {
            validResult = true;
            try
            {
                Version version1 = ParseUnityVersion(v1);
                Version version2 = ParseUnityVersion(v2);

                return comparer(version1, version2);
            }
            catch (Exception)
            {
                // Parsing failed
                validResult = false;
                return false;
            }
        }

        static Version ParseUnityVersion(string unityVersionString)
		{
			// We're only interested in the main part and remove prefix like "f1" or suffix as "-801"
		    var rx = new Regex(@"^[0-9][\.[0-9]*");

		    // E.g. "2020.3.1f1" yields "2020.3.1". A single part such as "5" makes the Version
		    // constructor throw, which CompareVersions reports as invalid.
		    var versionString = rx.Match(unityVersionString).Value;
			if (string.IsNullOrEmpty(versionString))
			{
				throw new InvalidDataException();
			}

		    return new Version(versionString);
		}
    }
}
