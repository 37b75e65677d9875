/*
 * Entity class of named settings: three TIME ints, a set of FLAG ints, two boolean switches and an
 * ADDFLAG int, all plain settable properties.
 */
namespace Brabenia.TimeCard.EntityFramework.Tc6
{
    public class ACCESS
    {
        public int PK_ACCESS { get; set; }
        public string NAME { get; set; }
        public string DESCRIPTION { get; set; }
        public int RELEASETIME { get; set; }
        public int OPENTIME { get; set; }
        public int ALARMTIME { get; set; }
        /// <summary>
        /// The flag fields are plain ints, so any bit meaning comes from the code that reads them.
        /// </summary>
        public int OPENFLAG { get; set; }
        public int DEVICEOPENFLAG { get; set; }
        public int RELEASEFLAG { get; set; }
        public int RELEASEFLAG2 { get; set; }
        public int ALARMFLAG { get; set; }
        public int ALARMFLAG2 { get; set; }
        public int DEVICEOPEN { get; set; }
        public int EXTSENSOR { get; set; }
        public int EXTSENSORFLAG { get; set; }
        public int OPENFLAGMODE { get; set; }
        /// <summary>
        /// Both booleans default to false when a row is built in code without setting them.
        /// </summary>
        public bool DEVICEALARMTOMSG { get; set; }
        public bool SENSORALARMTOMSG { get; set; }
        public int ADDFLAG { get; set; }
    }
}
