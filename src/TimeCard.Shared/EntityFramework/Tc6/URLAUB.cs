/*
 * Entity row keyed to KEY_MITARBEITER, with a VONDATUM to ZUMDATUM date range, integer WERT and
 * TYP, and the boolean NIEDERLSYNC.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    using System;
    
    public partial class URLAUB
    {
        public int PK_URLAUB { get; set; }
        public int KEY_MITARBEITER { get; set; }
        public System.DateTime VONDATUM { get; set; }
        public System.DateTime ZUMDATUM { get; set; }
        public int WERT { get; set; }
        public int TYP { get; set; }
        public bool NIEDERLSYNC { get; set; }
    }
}
