/*
 * Builds the program's version strings from four two-digit constant parts, in a four-part and a
 * three-part form. It also gives a numeric form of the version made by stripping the dots, and
 * display names that join company, product, version and release stage.
 */
using System;

namespace eAU_Manager.core
{
    /// <summary>This class contain all versioning informations of the program</summary>
    public sealed class Versioning
    {
        /// <summary>
        /// The member name, through ToString, is the stage text shown in brackets by FullVersion
        /// and FullVersion3.
        /// </summary>
        public enum VersionApendix : int
        {
            RELEASE = 0,
            RELEASE_CANDIDATE = 1,
            BETA = 2,
            ALPHA = 3
        }

        public const string VERSION_MAJOR = "24";       //!< <summary>Versionsnummer major</summary>
        public const string VERSION_MINOR = "04";       //!< <summary>Versionsnummer minor</summary>
        public const string VERSION_MICRO = "00";       //!< <summary>Versionsnummer micro</summary>
        public const string VERSION_DEVELOP = "00";     //!< <summary>Versionsnummer develop</summary>

        public static readonly string PROGRAM_NAME  = "DALTAVIK EVRIVIK timeCard AU";
        public static readonly string PRODUCT_NAME  = "timeCard AU";            //!< <summary>Produktname</summary>
        public static readonly string COMPANY_NAMET = "DALTAVIK EVRIVIK";
        public static readonly string PROD_ID       = "2598474";
        public static readonly string MOD_ID        = "02727002";

        public static long GetVersionAsInt()
        {
            return Convert.ToUInt32(Versioning.Version.Replace(".", ""));
        }

        /// <summary>
        /// Parses through UInt32, so non-digit text throws FormatException and values above
        /// 4294967295 throw OverflowException. Numbers compare in version order only when each part
        /// has the same digit width.
        /// </summary>
        public static long GetVersionAsInt(string version)
        {
            return Convert.ToUInt32(version.Replace(".", ""));
        }

        public static string Version
        {
            get
            {
                return VERSION_MAJOR + "."
                     + VERSION_MINOR + "."
                     + VERSION_MICRO + "."
                     + VERSION_DEVELOP;
            }
        }
        /// <summary>
        /// Leaves out the develop part, giving "24.04.00".
        /// </summary>
        public static string Version3
        {
            get
            {
                return VERSION_MAJOR + "."
                     + VERSION_MINOR + "."
                     + VERSION_MICRO;
            }
        }

        public static readonly VersionApendix VERSION_APENDIX = VersionApendix.RELEASE;

        public static string FullVersion
        {
            get
            {
                return Version + " (" + VERSION_APENDIX.ToString() + ")";
            }
        }
        public static string FullVersion3
        {
            get
            {
                return Version3 + " (" + VERSION_APENDIX.ToString() + ")";
            }
        }
        public static string FullName
        {
            get
            {
                return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion;
            }
        }
        /// <summary>
        /// Same as FullName but built on the three-part FullVersion3.
        /// </summary>
        public static string FullName3
        {
            get
            {
                return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion3;
            }
        }
    }
}
