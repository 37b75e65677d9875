using System.Collections.Generic;

namespace SeltaVia
{
    /// <summary>
    /// Door and alarm settings of an access-control terminal; sent as the first 32-byte block of
    /// the time lists in the access file.
    /// </summary>
    public class AccessSettings
    {
        /// <summary>
        /// Relay 1 (door opener) and relay 2: switching time in seconds, flags bit 7 = in use.
        /// </summary>
        public TimeWithFlags Relais_1 { get; set; }
        public TimeWithFlags Relais_2 { get; set; }
        /// <summary>
        /// Relay 2 is used as alarm relay (blocking time).
        /// </summary>
        public bool UsingRelaisAlarm { get; set; }
        /// <summary>
        /// Warning of the device (bit 7 = on, bit 0 = case opened) and the relays it switches.
        /// </summary>
        public byte DeviceWarn { get; set; }
        public byte DeviceWarn_Flag { get; set; }
        /// <summary>
        /// Bit 0: device alarms are also reported as messages.
        /// </summary>
        public byte DeviceAlarmToMsg { get; set; }
        /// <summary>
        /// Warning of the external sensor, like DeviceWarn.
        /// </summary>
        public byte ExtSensorWarn { get; set; }
        public byte ExtSensorWarn_Flag { get; set; }
        public byte SensorAlarmToMsg { get; set; }
        public byte AddFlag { get; set; }
        /// <summary>
        /// Door-open time in seconds, the door sensor level and the relay flags.
        /// </summary>
        public TimeWithFlags OpenTime { get; set; }
        public CloseTimeWithFlag CloseTime_1 { get; set; }
        public CloseTimeWithFlag CloseTime_2 { get; set; }
        public CloseTimeWithFlag CloseTime_3 { get; set; }

        /// <summary>
        /// The 32-byte block: Relais_1 (4), Relais_2 (4), UsingRelaisAlarm, DeviceWarn,
        /// DeviceWarn_Flag, DeviceAlarmToMsg, ExtSensorWarn, ExtSensorWarn_Flag, SensorAlarmToMsg,
        /// AddFlag (1 each), OpenTime (4), CloseTime_1..3 (4 each). A missing time is written as
        /// zeros; null settings give 32 zero bytes.
        /// </summary>
        public static byte[] GetBytes(AccessSettings settings)
        {
            if (settings == null)
                return new byte[32];

            var rect = new List<byte>(32);
            rect.AddRange(settings.Relais_1?.GetBytes() ?? new byte[4]);
            rect.AddRange(settings.Relais_2?.GetBytes() ?? new byte[4]);
            rect.Add((byte)(settings.UsingRelaisAlarm ? 1 : 0));
            rect.Add(settings.DeviceWarn);
            rect.Add(settings.DeviceWarn_Flag);
            rect.Add(settings.DeviceAlarmToMsg);
            rect.Add(settings.ExtSensorWarn);
            rect.Add(settings.ExtSensorWarn_Flag);
            rect.Add(settings.SensorAlarmToMsg);
            rect.Add(settings.AddFlag);
            rect.AddRange(settings.OpenTime?.GetBytes() ?? new byte[4]);
            rect.AddRange(settings.CloseTime_1?.GetBytes() ?? new byte[4]);
            rect.AddRange(settings.CloseTime_2?.GetBytes() ?? new byte[4]);
            rect.AddRange(settings.CloseTime_3?.GetBytes() ?? new byte[4]);
            return rect.ToArray();
        }
    }
}
