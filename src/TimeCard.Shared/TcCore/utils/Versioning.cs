/*
 * Builds the program's version in several text and number forms from four two-digit constant
 * parts, a release kind and name strings. All members are static and read the same constants: the
 * Version and Version3 strings join the parts with dots, and the FullVersion and FullName forms
 * add the release kind and names on top of those strings.
 */
using System;

namespace TcCore.utils
{
    public sealed class Versioning
    {
        public const String VERSION_MAJOR = "26";
        public const String VERSION_MINOR = "02";
        public const String VERSION_MICRO = "08";
        public const String VERSION_DEVELOP = "00";  
        
        public static readonly String PROGRAM_NAME = "DALTAVIK EVRIVIK timeCard";
        public static readonly String PRODUCT_NAME = "timeCard";
        public static readonly String COMPANY_NAMET = "DALTAVIK EVRIVIK";
        public static readonly VersionApendix VERSION_APENDIX = VersionApendix.RELEASE;

        public static Int64 GetVersionAsInt()
        {
            return Convert.ToUInt32(Version.Replace(".", ""));
        }

        /// <summary>
        /// Works the same way on any given text, so two results compare in the right order only
        /// when both have the same number of digits in each part.
        /// </summary>
        public static Int64 GetVersionAsInt(String version)
        {
            return Convert.ToUInt32(version.Replace(".", ""));
        }

        public static String GetVersionAsString(System.Version version)
        {
            return version.Major.ToString(@"D2") + "." + version.Minor.ToString(@"D2") + "." + version.Build.ToString(@"D2") + "." + version.Revision.ToString(@"D2");
        }

        /// <summary>
        /// Int32.Parse drops the leading zeros of the two-digit constants, so "02" becomes 2.
        /// </summary>
        public static System.Version GetVersion()
        {
            return new System.Version(Int32.Parse(VERSION_MAJOR), Int32.Parse(VERSION_MINOR), Int32.Parse(VERSION_MICRO), Int32.Parse(VERSION_DEVELOP));

        }
        /// <summary>
        /// System.Version.Parse throws on text that is not two to four dot-separated numbers.
        /// </summary>
        public static System.Version GetVersion(String version)
        {
            return System.Version.Parse(version);
        }



        public static String Version { get { return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO + "." + VERSION_DEVELOP; } }
        public static String Version3 { get { return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO; } }

        /// <summary>
        /// Use this for release version
        /// </summary>
        public static String FullVersion { get { return Version + " (" + VERSION_APENDIX.ToString() + ")"; } }


        /// <summary>
        /// Use this method for hotfix release
        /// </summary>
        /// <param name="buildnumber"> your build number </param>
        /// <returns></returns>
        public static String FullVersionWithHotfix(string buildnumber)
        {
            return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO + "." + buildnumber + " (" + VERSION_APENDIX.ToString() + ")";
        }

        public static String FullVersion3 { get { return Version3 + " (" + VERSION_APENDIX.ToString() + ")"; } }

        public static String FullName { get { return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion; } }
        public static String FullName3 { get { return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion3; } }

        /// <summary>
        /// ToString on a member gives its name, which the FullVersion forms put inside the
        /// parentheses.
        /// </summary>
        public enum VersionApendix
        {
            RELEASE,
            RELEASE_CANDIDATE,
            BETA,
            ALPHA,
        }
    }
}
