/*
 * Entity row of a named profile with an ID, integer ZZ_ settings, the IN_VERWENDUNG flag,
 * KEY_ABTEILUNG and seven nullable integer columns.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    using System;
    
    public partial class ZZPROFIL
    {
        public int PK_ZZPROFIL { get; set; }
        public string NAME { get; set; }
        public int ID { get; set; }
        public int ZZ_FEIERTAG { get; set; }
        public int ZZ_DOPPELT { get; set; }
        public int ZZ_BES_FEIERTAGE { get; set; }
        public int ZZ_HEILIGABEND { get; set; }
        public int ZZ_SYLVESTER { get; set; }
        public bool IN_VERWENDUNG { get; set; }
        public int KEY_ABTEILUNG { get; set; }
        /// <summary>
        /// MONTAGUVT through SONNTAGUVT are Nullable&lt;int&gt;, so a missing value stays null
        /// instead of defaulting to zero, and each must be checked for null before use.
        /// </summary>
        public Nullable<int> MONTAGUVT { get; set; }
        public Nullable<int> DIENSTAGUVT { get; set; }
        public Nullable<int> MITTWOCHUVT { get; set; }
        public Nullable<int> DONNERSTAGUVT { get; set; }
        public Nullable<int> FREITAGUVT { get; set; }
        public Nullable<int> SAMSTAGUVT { get; set; }
        public Nullable<int> SONNTAGUVT { get; set; }
    }
}
