using System;
using System.Collections.Generic;

namespace SeltaVia
{
    /// <summary>
    /// A time list of the access file: one access window per weekday, which person records refer
    /// to by their AccessDay.ListIndex.
    /// </summary>
    public class AccessTimeList
    {
        /// <summary>
        /// Seven days, Sunday first (the index is DayOfWeek); a missing day has no access.
        /// </summary>
        public AccessDay[] Days { get; set; } = new AccessDay[7];

        /// <summary>
        /// The 32-byte record: Int16 -1 (signature), Int16 0, then per weekday Int16 start and
        /// Int16 end in minutes (-1 = no access), little-endian like the other records.
        /// </summary>
        public static byte[] GetBytes(AccessTimeList list)
        {
            var rect = new List<byte>();
            rect.AddRange(BitConverter.GetBytes((Int16)(-1))); // signature
            rect.AddRange(BitConverter.GetBytes((Int16)0));    // unused
            for (int i = 0; i < 7; i++)
            {
                AccessDay day = list != null && list.Days != null && i < list.Days.Length ? list.Days[i] : null;
                short start = day == null || AccessDay.ToField(day.StartTimeInMin) == AccessDay.NoTime ? (short)-1 : day.StartTimeInMin;
                short end = day == null || AccessDay.ToField(day.EndTimeInMin) == AccessDay.NoTime ? (short)-1 : day.EndTimeInMin;
                rect.AddRange(BitConverter.GetBytes(start));
                rect.AddRange(BitConverter.GetBytes(end));
            }
            return rect.ToArray();
        }
    }
}
