using System;

namespace SeltaVia
{
    /// <summary>
    /// A duration in seconds with a level byte and a flag byte (bit 7 = in use), as the access
    /// settings hold it for the relays and the door sensor.
    /// </summary>
    public class TimeWithFlags
    {
        public TimeWithFlags(short time, byte level, byte flags)
        {
            Time = time;
            Level = level;
            Flags = flags;
        }

        public short Time { get; private set; }
        /// <summary>
        /// Sensor level (SensorPegel: 0 GND, 1 ACC) or 0.
        /// </summary>
        public byte Level { get; private set; }
        public byte Flags { get; private set; }

        /// <summary>
        /// 4 bytes: Int16 time (little-endian), level, flags.
        /// </summary>
        public byte[] GetBytes()
        {
            var data = new byte[4];
            Array.Copy(BitConverter.GetBytes(Time), data, 2);
            data[2] = Level;
            data[3] = Flags;
            return data;
        }
    }
}
