using System.Linq;
using System;
using System.Runtime.Serialization;
using System.Collections;


namespace Brabenia.TimeCard.TcTerminalServer.Data
{
    /// <summary>
    /// Weekday selection; the default is Monday to Friday.
    /// </summary>
    [DataContract]
    public class DayMask
    {
        public DayMask()
        {
        }

        public DayMask(int days)
        {
            Id = days;
        }

        [DataMember]
        public bool Monday { get; set; } = true;

        [DataMember]
        public bool Tuesday { get; set; } = true;

        [DataMember]
        public bool Wednesday { get; set; } = true;

        [DataMember]
        public bool Thursday { get; set; } = true;

        [DataMember]
        public bool Friday { get; set; } = true;

        [DataMember]
        public bool Saturday { get; set; } = false;

        [DataMember]
        public bool Sunday { get; set; } = false;

        public int Id
        {
            get
            {
                var days = new[] 
                {
                    Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday 
                };
                // Sunday is bit 0, Monday bit 1 and Saturday bit 6, as in WeekDayMask, e.g. Monday to
                // Friday gives 62.
                return days.Select((b, i) => b ? 1 << i : 0).Aggregate((a,b) => a | b);
            }
            set
            {
                // Reads bits 0 to 6 of the lowest byte of value into Sunday to Saturday; bit 7 and
                // the higher bytes are ignored.
                var array = new BitArray(BitConverter.GetBytes(value).ToArray());
                Monday = array[1];
                Tuesday = array[2];
                Wednesday = array[3];
                Thursday = array[4];
                Friday = array[5];
                Saturday = array[6];
                Sunday = array[0];
            }
        }

    }
}
