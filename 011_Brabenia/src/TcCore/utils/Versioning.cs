using System;
namespace TcCore.utils
{
    /// <summary>
    /// Versioning info
    /// </summary>
    public sealed class Versioning
    {
        public enum VersionApendix{
            RELEASE,
            RELEASE_CANDIDATE,
            BETA,
            ALPHA
        }

        /// <summary>
        /// Majer Version as String
        /// </summary>
        public const string VERSION_MAJOR = "25";
        /// <summary>
		/// Minor Version as String
		/// </summary>
		public const string VERSION_MINOR = "01";
		/// <summary>
		/// Maintenance Version as String
		/// </summary>
		public const string VERSION_MICRO = "08";
        /// <summary>
		/// DevelopVersion as String
		/// </summary>
		public const string VERSION_DEVELOP = "00";

        /// <summary>
        /// Programname
        /// </summary>
        public static readonly string PROGRAM_NAME = "Northbrook Devices timeCard";
		/// <summary>
		/// Productname
		/// </summary>
		public static readonly string PRODUCT_NAME = "timeCard";
		/// <summary>
		/// Companyname
		/// </summary>
		public static readonly string COMPANY_NAMET = "Northbrook Devices";
        /// <summary>
        /// Current Version appendixE
        /// </summary>
        public static readonly VersionApendix VERSION_APENDIX = VersionApendix.RELEASE;

        /// <summary>
        /// Returns the current Versionnumber 
        /// </summary>
        /// <returns>The current Version</returns>
        public static long GetVersionAsInt() 
        {
            return Convert.ToUInt32(Version.Replace(".", ""));
        }
        /// <summary>
        /// Returns the current Version [string] as an int value.
        /// </summary>
        /// <returns>The current Versionnumber [string]</returns>
        public static long GetVersionAsInt(string version) 
        {
            // Works like the parameterless overload on any text, so "1.2.3" gives 123. Null input
            // throws at Replace, and an empty string throws FormatException.
            return Convert.ToUInt32(version.Replace(".", ""));
        }
        /// <summary>
        /// Returns the current Version as a Version type
        /// </summary>
        /// <returns>The current Versionnumber as a Version type</returns>
        public static Version GetVersion() 
        {
            return new Version(Int16.Parse(VERSION_MAJOR), Int16.Parse(VERSION_MINOR), Int16.Parse(VERSION_MICRO),Int16.Parse(VERSION_DEVELOP));
        }
        /// <summary>
		/// Returns the current Version as a Version type
		/// </summary>
		/// <returns>The current Versionnumber as a Version type</returns>
		public static Version GetVersion(string version) 
        {
            // Needs two to four numeric parts, such as "25.1.8". Otherwise it throws.
            return System.Version.Parse(version);
        }

        /// <summary>
        /// VersionNumber with Micro Version as String
        /// </summary>
        public static string Version
        {
            get
            {
                return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO+ "." + VERSION_DEVELOP;
            }
        }
        /// <summary>
		/// VersionNumber with Micro Version as String
		/// </summary>
		public static string Version3
        {
            get
            {
                return VERSION_MAJOR + "." + VERSION_MINOR + "." + VERSION_MICRO;
            }
        }
        /// <summary>
        /// Returns the current Version as a string
        /// </summary>
        /// <returns>The current Version  as a string</returns>
        public static string FullVersion
        {
            get
            {
                return Version + " (" + VERSION_APENDIX.ToString()+")";
            }
        }
        /// <summary>
        /// Returns the current Version as a string
        /// </summary>
        /// <returns>The current Version  as a string</returns>
        public static string FullVersion3
        {
            get
            {
                // Gives "25.01.08 (RELEASE)". The develop part is left out.
                return Version3 + " (" + VERSION_APENDIX.ToString()+")";
            }
        }
        /// <summary>
        /// The company and the program name with the current Version as a string. 
        /// </summary>
        /// <returns>The company and the program name with the current Version as a string</returns>
        public static string FullName
        {
            get
            {
                return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion;
            }
        }
        /// <summary>
        /// The company and the program name with the current Version as a string. 
        /// </summary>
        /// <returns>The company and the program name with the current Version as a string</returns>
        public static string FullName3
        {
            get
            {
                return COMPANY_NAMET + " " + PRODUCT_NAME + " Version " + FullVersion3;
            }
        }
    }
}
