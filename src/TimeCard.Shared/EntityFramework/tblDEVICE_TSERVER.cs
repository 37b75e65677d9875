/*
 * Holds settings for one device: an initialized flag, a TimeSpan restart value, address and
 * identity strings, and online and log-level flags.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDEVICE_TSERVER
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public bool Initialized { get; set; }
        /// <summary>
        /// Restart is a non-nullable TimeSpan, so an unset value reads as TimeSpan.Zero.
        /// </summary>
        public System.TimeSpan Restart { get; set; }
        public string Ip { get; set; }
        public string Bondingmaterial { get; set; }
        public string Password { get; set; }
        public string SerialNumber { get; set; }
        public string PIN { get; set; }
        public bool LastMessageOnlineSend { get; set; }
        public bool IsLogLevelDetailed { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
