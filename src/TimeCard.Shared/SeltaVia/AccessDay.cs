namespace SeltaVia
{
    /// <summary>
    /// Access window of one weekday in a person's access data: its own times in minutes after
    /// midnight (-1 = no access that day), or a reference to a time list of the access file.
    /// </summary>
    public class AccessDay
    {
        /// <summary>
        /// No access: the value a time of -1 (or a missing day) is written as.
        /// </summary>
        public const int NoTime = 0xFFF;

        /// <summary>
        /// Bit 11 of the start field marks a reference to a time list instead of a time.
        /// </summary>
        public const int ListFlag = 0x800;

        /// <summary>
        /// Time list the day refers to (1..15); 0 = the day has its own times.
        /// </summary>
        public byte ListIndex { get; set; }
        public short StartTimeInMin { get; set; }
        public short EndTimeInMin { get; set; }

        /// <summary>
        /// The 21 bytes of a person record's access data: 3 bytes per weekday, Sunday first (the
        /// index is DayOfWeek). Each day is a little-endian 24-bit word: start in bits 0-11, end in
        /// bits 12-23; NoTime for a missing day or a time of -1; a day with ListIndex has
        /// ListFlag | ListIndex as start and 0 as end. Example: 07:30-18:00 (450, 1080) gives
        /// C2 81 43. Null gives null (no access data).
        /// </summary>
        public static byte[] GetBytes(AccessDay[] days)
        {
            if (days == null)
                return null;

            var data = new byte[7 * 3];
            for (int i = 0; i < 7; i++)
            {
                AccessDay day = i < days.Length ? days[i] : null;
                int start = NoTime, end = NoTime;
                if (day != null)
                {
                    if (day.ListIndex > 0)
                    {
                        start = ListFlag | (day.ListIndex & 0x0F);
                        end = 0;
                    }
                    else
                    {
                        start = ToField(day.StartTimeInMin);
                        end = ToField(day.EndTimeInMin);
                    }
                }
                int word = start | (end << 12);
                data[i * 3] = (byte)word;
                data[i * 3 + 1] = (byte)(word >> 8);
                data[i * 3 + 2] = (byte)(word >> 16);
            }
            return data;
        }

        /// <summary>
        /// A minute of the day (0..1440) as it is; anything else means no access.
        /// </summary>
        internal static int ToField(short minutes)
        {
            return minutes < 0 || minutes > 24 * 60 ? NoTime : minutes;
        }
    }
}
