/*
 * Entity row linking KEY_ZZPROFIL to KEY_MITARBEITER from VONDATUM, a non-nullable DateTime that
 * defaults to DateTime.MinValue.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    using System;
    
    public partial class ZZPROFILZUORDNUNG
    {
        public int PK_ZZPROFILZUORDNUNG { get; set; }
        public int KEY_ZZPROFIL { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public System.DateTime VONDATUM { get; set; }
    }
}
