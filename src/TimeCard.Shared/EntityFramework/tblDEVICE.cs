/*
 * Holds one device with its type and interface codes, timing settings, activity flags and
 * last-seen times. It also has fourteen collections of related records, which the constructor
 * starts empty. IsAlternative, IsOldDevice and GetTypeAsEnum each interpret eType, and
 * GetLoggerName builds a per-device log name from the enum name and the Id. The nested Action enum
 * lists device actions with fixed numbers.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    using System;
    using System.Collections.Generic;
    
    public partial class tblDEVICE
    {
        public tblDEVICE()
        {
            this.lltblPROJECT_DEVICES = new HashSet<lltblPROJECT_DEVICES>();
            this.tblAC_ACCESS = new HashSet<tblAC_ACCESS>();
            this.tblDEVICE_AC_SETTINGS = new HashSet<tblDEVICE_AC_SETTINGS>();
            this.tblDEVICE_COMMAND = new HashSet<tblDEVICE_COMMAND>();
            this.tblDEVICE_DIRECT = new HashSet<tblDEVICE_DIRECT>();
            this.tblDEVICE_DISPLAYLINE = new HashSet<tblDEVICE_DISPLAYLINE>();
            this.tblDEVICE_SELTAVIA = new HashSet<tblDEVICE_SELTAVIA>();
            this.tblDEVICE_TSERVER = new HashSet<tblDEVICE_TSERVER>();
            this.tblDEVICE_LICENSING = new HashSet<tblDEVICE_LICENSING>();
            this.tblSUBDEVICE = new HashSet<tblSUBDEVICE>();
            this.tblABSENCE = new HashSet<tblABSENCE>();
            this.tblGROUP = new HashSet<tblGROUP>();
            this.tblUSER = new HashSet<tblUSER>();
            this.tblPROJECT = new HashSet<tblPROJECT>();
        }
    
        public int Id { get; set; }
        public int eType { get; set; }
        public int eInterface { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Language { get; set; }
        public int MaxInterruptionTimeInSec { get; set; }
        public int PoolingTimeInSec { get; set; }
        public bool Active { get; set; }
        public bool Deleted { get; set; }
        public Nullable<System.DateTime> LastOnlineTimeStamp { get; set; }
        public Nullable<System.DateTime> LastAction { get; set; }
    
        public virtual ICollection<lltblPROJECT_DEVICES> lltblPROJECT_DEVICES { get; set; }
        public virtual ICollection<tblAC_ACCESS> tblAC_ACCESS { get; set; }
        public virtual ICollection<tblDEVICE_AC_SETTINGS> tblDEVICE_AC_SETTINGS { get; set; }
        public virtual ICollection<tblDEVICE_COMMAND> tblDEVICE_COMMAND { get; set; }
        public virtual ICollection<tblDEVICE_DIRECT> tblDEVICE_DIRECT { get; set; }
        public virtual ICollection<tblDEVICE_DISPLAYLINE> tblDEVICE_DISPLAYLINE { get; set; }
        public virtual ICollection<tblDEVICE_SELTAVIA> tblDEVICE_SELTAVIA { get; set; }
        public virtual ICollection<tblDEVICE_TSERVER> tblDEVICE_TSERVER { get; set; }
        public virtual ICollection<tblDEVICE_LICENSING> tblDEVICE_LICENSING { get; set; }
        public virtual ICollection<tblSUBDEVICE> tblSUBDEVICE { get; set; }
        public virtual ICollection<tblABSENCE> tblABSENCE { get; set; }
        public virtual ICollection<tblGROUP> tblGROUP { get; set; }
        public virtual ICollection<tblUSER> tblUSER { get; set; }
        public virtual ICollection<tblPROJECT> tblPROJECT { get; set; }
    
        /// <summary>
        /// True only for eType 6 or 7. For example, eType 6 gives true and eType 1 gives false.
        /// </summary>
        public bool IsAlternative
        {
            get { return this.eType == 6 || this.eType == 7; }
        }
    
        /// <summary>
        /// Everything that is neither alternative nor type 1 counts as old. eType 1, 6 or 7 gives
        /// false, while eType 0, 3 or an undefined value such as 99 gives true.
        /// </summary>
        public bool IsOldDevice
        {
            get { return !this.IsAlternative && this.eType != 1; }
        }
    
        /// <summary>
        /// The cast does no validation. An eType with no matching DeviceType member still yields an
        /// enum value, and its ToString then returns the number rather than a name.
        /// </summary>
        public DeviceType GetTypeAsEnum()
        {
            return (DeviceType)this.eType;
        }
    
        /// <summary>
        /// The name joins "Devicelog_", the DeviceType name, an underscore and the Id. For an eType
        /// with no member, say 99, and Id 42, the result is "Devicelog_99_42".
        /// </summary>
        public string GetLoggerName()
        {
            return "Devicelog_" + this.GetTypeAsEnum().ToString() + "_" + this.Id.ToString();
        }
    
        /// <summary>
        /// Inside tblDEVICE the name Action refers to this enum, so the System.Action delegate must
        /// be written with its namespace here. Every member has an explicit number, so reordering
        /// members keeps their values, and a new member needs an unused number. Restart, at 0, is
        /// also the default value of the enum.
        /// </summary>
        [Serializable]
        public enum Action
        {
            Restart = 0,
            GetVersion = 1,
            OpenDoor = 2,
            SyncTime = 3,
            LoadAbsences = 4,
            LoadProjects = 5,
            LoadWorkOperations = 6,
            LoadPersons = 7,
            LoadAccData = 8,
            SendAccData = 9,
            ResetHostIsOnline = 10, // terminal: queue the reset of its host-online flag
            Rellaistest = 11,       // terminal: switch relay Param_1 for Param_2 seconds
            Time = 12,              // AA hub: ask for its time
            DEVICE_INFO = 13,       // AA hub: device list received (no command of its own)
        }
    }
}
