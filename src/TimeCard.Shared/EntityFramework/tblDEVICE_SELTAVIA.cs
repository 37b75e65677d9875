/*
 * Holds connection settings for one device: communication type, IP and port, certificate and
 * password strings, and online state flags.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    
    public partial class tblDEVICE_SELTAVIA
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        public int eCommuType { get; set; }
        public int Port { get; set; }
        public string Ip { get; set; }
        public string Certificate { get; set; }
        public string Password { get; set; }
        public bool IsOffline { get; set; }
        /// <summary>
        /// A nullable byte, so it holds 0–255 or null for no value.
        /// </summary>
        public Nullable<byte> AddTimeIsSec { get; set; }
        public bool LastMessageOnlineSend { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
