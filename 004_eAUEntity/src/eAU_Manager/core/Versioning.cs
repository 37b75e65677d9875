using System;

namespace eAU_Manager.core
{
    public sealed class Versioning
    {

        #region Enums
        public enum VersionApendix { RELEASE = 0, RELEASE_CANDIDATE = 1, BETA = 2, ALPHA = 3 };
        #endregion
        #region Propertys
        public static readonly string PROGRAM_NAME      = "BELSATIX timeCard AU";
        public static readonly string PRODUCT_NAME      = "timeCard AU";
        public static readonly string COMPANY_NAMET     = "BELSATIX";
        public static readonly string PROD_ID           = "YOUR_PRODUCT_ID";
        public static readonly string MOD_ID            = "YOUR_MODIFICATION_ID";
        public static readonly VersionApendix VERSION_APENDIX = VersionApendix.RELEASE;

        public const string VERSION_MAJOR = "24";
        public const string VERSION_MINOR = "04";
        public const string VERSION_MICRO = "00";
        public const string VERSION_DEVELOP = "00";

        public static string Version { get  { return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO + "." + VERSION_DEVELOP; } }
        public static string Version3 { get { return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO; } }
        public static string FullVersion { get { return Version + " (" + VERSION_APENDIX.ToString() + ")"; } }
        public static string FullVersion3 { get { return Version3 + " (" + VERSION_APENDIX.ToString() + ")"; } }
        public static string FullName { get { return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion; } }
        public static string FullName3 { get { return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion3; } }
        #endregion

        public static long GetVersionAsInt()
        {
            // Convert.ToUInt32 throws a FormatException for any non-digit left after removing the
            // dots and an OverflowException above 4294967295; the result is then widened to long.
            return Convert.ToUInt32(Version.Replace(".", ""));
        }

        public static long GetVersionAsInt(string version)
        {
            // The number depends on padding: 24.04.00 gives 240400 but 24.4.0 gives 2440, so only
            // strings formatted alike compare in order; a null version throws on Replace.
            return Convert.ToUInt32(version.Replace(".", ""));
        }

    }
}
