/*
 * Extracts version strings from JSON text by plain string search rather than a JSON parser, and
 * reduces a version string to its major and minor parts. The two methods share no state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    internal static class EulaRuntimeUtility
    {
        private const string VERSIONS_KEY = "Values";

        /// <summary>
        /// Parses JSON data to extract version strings from an array.
        /// </summary>
        public static IEnumerable<string> JsonToVersionStrings(string json)
        {
            var versions = new List<string>();
            // Only the first occurrence of the key is used; without it an empty list is returned.
            int versionIndex = json.IndexOf(VERSIONS_KEY);
            if (versionIndex >= 0)
            {
                json = json.Substring(versionIndex + VERSIONS_KEY.Length, json.Length - (versionIndex + VERSIONS_KEY.Length));
                int bracketOpenIndex = json.IndexOf("[");
                int bracketCloseIndex = json.IndexOf("]");
                if(bracketOpenIndex >= 0 && bracketCloseIndex >= 0)
                {
                    // Text between the first '[' and ']' after the key is kept, quotes removed and
                    // split on commas, so "9.1", "9.2" yields "9.1" and " 9.2" with its leading
                    // space.
                    json = json.Substring(bracketOpenIndex + 1, bracketCloseIndex - (bracketOpenIndex + 1));
                    json = json.Replace("\"", "");
                    foreach(string s in json.Split(','))
                    {
                        versions.Add(s);
                    }
                }
            }

            return versions;
        }

        /// <summary>
        /// Converts a version string to a major/minor version; patch version excluded.
        /// </summary>
        public static Version ConvertToMajorMinorVersion(string versionString)
        {
            if(versionString == null)
            {
                return null;
            }

            Version currentVersion;
            try
            {
                currentVersion = new Version(versionString);
            }
            catch
            {
                // Unparsable text yields version 0.0, not null.
                return new Version();
            }
            
            // For example "9.3.5" becomes 9.3.
            return new Version(currentVersion.Major, currentVersion.Minor);
        }
    }
}
