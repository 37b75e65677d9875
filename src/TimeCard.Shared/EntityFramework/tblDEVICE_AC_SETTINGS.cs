/*
 * Holds access-control settings for one device: two byte relay values, a short door sensor time
 * and a set of bool switches.
 */
namespace Brabenia.TimeCard.EntityFramework
{
    public partial class tblDEVICE_AC_SETTINGS
    {
        public int Id { get; set; }
        public int refDevice { get; set; }
        /// <summary>
        /// A byte limits each relay value to 0–255, and a short limits DoorSensorOpenTime to
        /// −32768–32767.
        /// </summary>
        public byte Relais1 { get; set; }
        public byte Relais2 { get; set; }
        public short DoorSensorOpenTime { get; set; }
        public bool VCCGND { get; set; }
        public bool Relais2BlockingTime { get; set; }
        public bool Relais2OpenCase { get; set; }
        public bool Relais2OpenDoor { get; set; }
        public bool AlarmOpenCase { get; set; }
        public bool AlarmOpenDoor { get; set; }
    
        public virtual tblDEVICE tblDEVICE { get; set; }
    }
}
