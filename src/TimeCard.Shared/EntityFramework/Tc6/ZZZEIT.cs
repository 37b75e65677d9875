/*
 * Entity row under KEY_ZZPROFIL with WOCHENTAG, a VONZEIT to BISZEIT pair held as full DateTime
 * values, integer ZUSCHLAG and BEZEICHNUNG text.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    using System;
    
    public partial class ZZZEIT
    {
        public int PK_ZZZEIT { get; set; }
        public int KEY_ZZPROFIL { get; set; }
        public int WOCHENTAG { get; set; }
        public System.DateTime VONZEIT { get; set; }
        public System.DateTime BISZEIT { get; set; }
        public int ZUSCHLAG { get; set; }
        public string BEZEICHNUNG { get; set; }
    }
}
